namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for EnergyPurchaseEQEvent; the game sets none of them.
    /// </summary>
    public interface IUMDEnergyPurchaseEQEventArgsSet : IUMDBaseEventArgs
    {
    }
}
