namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for FortuneWheelOpenEvent; the game sets none of them.
    /// </summary>
    public interface IUMDFortuneWheelOpenEventArgsSet : IUMDBaseEventArgs
    {
    }
}
