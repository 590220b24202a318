namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for LevelGroupPresentedEvent; the game sets none of them.
    /// </summary>
    public interface IUMDLevelGroupPresentedEventArgsSet : IUMDBaseEventArgs
    {
    }
}
