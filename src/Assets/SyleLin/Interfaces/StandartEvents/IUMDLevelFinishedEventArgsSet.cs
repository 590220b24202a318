namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for LevelFinishedEvent; the game sets none of them.
    /// </summary>
    public interface IUMDLevelFinishedEventArgsSet : IUMDBaseEventArgs
    {
    }
}
