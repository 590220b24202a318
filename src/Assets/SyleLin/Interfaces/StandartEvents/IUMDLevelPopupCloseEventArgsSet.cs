namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for LevelPopupCloseEvent; the game sets none of them.
    /// </summary>
    public interface IUMDLevelPopupCloseEventArgsSet : IUMDBaseEventArgs
    {
    }
}
