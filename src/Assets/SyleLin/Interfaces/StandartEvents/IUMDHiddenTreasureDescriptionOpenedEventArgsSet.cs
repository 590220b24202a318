namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for HiddenTreasureDescriptionOpenedEvent; the game sets none of them.
    /// </summary>
    public interface IUMDHiddenTreasureDescriptionOpenedEventArgsSet : IUMDBaseEventArgs
    {
    }
}
