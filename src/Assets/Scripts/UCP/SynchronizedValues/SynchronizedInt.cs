namespace Assets.Scripts.UCP.SynchronizedValues
{
    /// <summary>
    /// The type of IUserStorage.Currency; nothing reads a member of it.
    /// </summary>
    public class SynchronizedInt
    {
    }
}
