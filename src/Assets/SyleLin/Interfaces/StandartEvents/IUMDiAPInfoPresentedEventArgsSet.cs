namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for iAPInfoPresentedEvent; the game sets none of them.
    /// </summary>
    public interface IUMDiAPInfoPresentedEventArgsSet : IUMDBaseEventArgs
    {
    }
}
