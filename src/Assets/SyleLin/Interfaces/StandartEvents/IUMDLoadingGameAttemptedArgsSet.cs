namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for LoadingGameAttempted; the game sets none of them.
    /// </summary>
    public interface IUMDLoadingGameAttemptedArgsSet : IUMDBaseEventArgs
    {
    }
}
