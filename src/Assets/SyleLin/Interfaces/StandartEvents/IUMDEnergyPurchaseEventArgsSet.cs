namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for EnergyPurchaseEvent; the game sets none of them.
    /// </summary>
    public interface IUMDEnergyPurchaseEventArgsSet : IUMDBaseEventArgs
    {
    }
}
