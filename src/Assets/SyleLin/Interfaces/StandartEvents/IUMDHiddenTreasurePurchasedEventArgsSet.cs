namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for HiddenTreasurePurchasedEvent; the game sets none of them.
    /// </summary>
    public interface IUMDHiddenTreasurePurchasedEventArgsSet : IUMDBaseEventArgs
    {
    }
}
