namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for PauseScreenSettingsEvent; the game sets none of them.
    /// </summary>
    public interface IUMDPauseScreenSettingsEventArgsSet : IUMDBaseEventArgs
    {
    }
}
