namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for HiddenTreasureFoundEvent; the game sets none of them.
    /// </summary>
    public interface IUMDHiddenTreasureFoundEventArgsSet : IUMDBaseEventArgs
    {
    }
}
