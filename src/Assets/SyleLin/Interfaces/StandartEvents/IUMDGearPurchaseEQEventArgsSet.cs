namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for GearPurchaseEQEvent; the game sets none of them.
    /// </summary>
    public interface IUMDGearPurchaseEQEventArgsSet : IUMDBaseEventArgs
    {
    }
}
