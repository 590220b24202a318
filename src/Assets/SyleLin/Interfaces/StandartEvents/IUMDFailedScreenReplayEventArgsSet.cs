namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for FailedScreenReplayEvent; the game sets none of them.
    /// </summary>
    public interface IUMDFailedScreenReplayEventArgsSet : IUMDBaseEventArgs
    {
    }
}
