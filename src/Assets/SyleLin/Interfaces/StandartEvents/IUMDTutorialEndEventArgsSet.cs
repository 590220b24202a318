namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for TutorialEndEvent; the game sets none of them.
    /// </summary>
    public interface IUMDTutorialEndEventArgsSet : IUMDBaseEventArgs
    {
    }
}
