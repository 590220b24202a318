namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for FBLoginEvent; the game sets none of them.
    /// </summary>
    public interface IUMDFBLoginEventArgsSet : IUMDBaseEventArgs
    {
    }
}
