namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for FortuneWheelSpinFreeEvent; the game sets none of them.
    /// </summary>
    public interface IUMDFortuneWheelSpinFreeEventArgsSet : IUMDBaseEventArgs
    {
    }
}
