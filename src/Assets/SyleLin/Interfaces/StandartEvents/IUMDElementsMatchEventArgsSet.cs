namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for ElementsMatchEvent; the game sets none of them.
    /// </summary>
    public interface IUMDElementsMatchEventArgsSet : IUMDBaseEventArgs
    {
    }
}
