namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for CurrencyPurchaseEvent; the game sets none of them.
    /// </summary>
    public interface IUMDCurrencyPurchaseEventArgsSet : IUMDBaseEventArgs
    {
    }
}
