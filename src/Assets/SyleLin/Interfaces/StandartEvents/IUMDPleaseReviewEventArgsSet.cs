namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for PleaseReviewEvent; the game sets none of them.
    /// </summary>
    public interface IUMDPleaseReviewEventArgsSet : IUMDBaseEventArgs
    {
    }
}
