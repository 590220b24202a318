namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for FortuneWheelSpinPaidEvent; the game sets none of them.
    /// </summary>
    public interface IUMDFortuneWheelSpinPaidEventArgsSet : IUMDBaseEventArgs
    {
    }
}
