namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for InAppPurchaseEvent; the game sets none of them.
    /// </summary>
    public interface IUMDInAppPurchaseEventArgsSet : IUMDBaseEventArgs
    {
    }
}
