// Stand-in for the game's missing SynchronizedInt: the type of IUserStorage.Currency; nothing reads a member of it.
namespace Assets.Scripts.UCP.SynchronizedValues
{
    public class SynchronizedInt
    {
    }
}
