namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for PauseScreenReplayEvent; the game sets none of them.
    /// </summary>
    public interface IUMDPauseScreenReplayEventArgsSet : IUMDBaseEventArgs
    {
    }
}
