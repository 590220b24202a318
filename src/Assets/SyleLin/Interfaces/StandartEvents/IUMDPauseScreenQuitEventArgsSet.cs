namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for PauseScreenQuitEvent; the game sets none of them.
    /// </summary>
    public interface IUMDPauseScreenQuitEventArgsSet : IUMDBaseEventArgs
    {
    }
}
