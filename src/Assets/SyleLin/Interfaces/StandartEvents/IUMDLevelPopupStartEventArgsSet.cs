namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for LevelPopupStartEvent; the game sets none of them.
    /// </summary>
    public interface IUMDLevelPopupStartEventArgsSet : IUMDBaseEventArgs
    {
    }
}
