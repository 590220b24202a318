namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for PauseScreenCloseEvent; the game sets none of them.
    /// </summary>
    public interface IUMDPauseScreenCloseEventArgsSet : IUMDBaseEventArgs
    {
    }
}
