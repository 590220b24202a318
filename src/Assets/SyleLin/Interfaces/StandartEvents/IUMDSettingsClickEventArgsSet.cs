namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for SettingsClickEvent; the game sets none of them.
    /// </summary>
    public interface IUMDSettingsClickEventArgsSet : IUMDBaseEventArgs
    {
    }
}
