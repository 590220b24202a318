namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for SessionTickEvent; the game sets none of them.
    /// </summary>
    public interface IUMDSessionTickEventArgsSet : IUMDBaseEventArgs
    {
    }
}
