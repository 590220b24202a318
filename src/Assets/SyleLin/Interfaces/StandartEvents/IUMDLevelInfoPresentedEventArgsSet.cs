namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for LevelInfoPresentedEvent; the game sets none of them.
    /// </summary>
    public interface IUMDLevelInfoPresentedEventArgsSet : IUMDBaseEventArgs
    {
    }
}
