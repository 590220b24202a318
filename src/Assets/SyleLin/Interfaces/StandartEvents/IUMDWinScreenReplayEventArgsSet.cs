namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for WinScreenReplayEvent; the game sets none of them.
    /// </summary>
    public interface IUMDWinScreenReplayEventArgsSet : IUMDBaseEventArgs
    {
    }
}
