namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for LevelUpEvent; the game sets none of them.
    /// </summary>
    public interface IUMDLevelUpEventArgsSet : IUMDBaseEventArgs
    {
    }
}
