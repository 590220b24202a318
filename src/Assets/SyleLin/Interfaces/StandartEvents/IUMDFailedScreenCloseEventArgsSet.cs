namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for FailedScreenCloseEvent; the game sets none of them.
    /// </summary>
    public interface IUMDFailedScreenCloseEventArgsSet : IUMDBaseEventArgs
    {
    }
}
