namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for LevelAttemptedEvent; the game sets none of them.
    /// </summary>
    public interface IUMDLevelAttemptedEventArgsSet : IUMDBaseEventArgs
    {
    }
}
