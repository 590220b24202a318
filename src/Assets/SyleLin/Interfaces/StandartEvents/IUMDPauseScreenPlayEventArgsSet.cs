namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for PauseScreenPlayEvent; the game sets none of them.
    /// </summary>
    public interface IUMDPauseScreenPlayEventArgsSet : IUMDBaseEventArgs
    {
    }
}
