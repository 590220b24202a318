namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for JewelCrazeEndEvent; the game sets none of them.
    /// </summary>
    public interface IUMDJewelCrazeEndEventArgsSet : IUMDBaseEventArgs
    {
    }
}
