namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for CurrencyHSPurchaseEvent; the game sets none of them.
    /// </summary>
    public interface IUMDCurrencyHSPurchaseEventArgsSet : IUMDBaseEventArgs
    {
    }
}
