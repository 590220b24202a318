namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for StoreOpenEvent; the game sets none of them.
    /// </summary>
    public interface IUMDStoreOpenEventArgsSet : IUMDBaseEventArgs
    {
    }
}
