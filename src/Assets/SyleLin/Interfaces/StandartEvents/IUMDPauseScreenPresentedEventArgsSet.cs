namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for PauseScreenPresentedEvent; the game sets none of them.
    /// </summary>
    public interface IUMDPauseScreenPresentedEventArgsSet : IUMDBaseEventArgs
    {
    }
}
