namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for FacebookClickEvent; the game sets none of them.
    /// </summary>
    public interface IUMDFacebookClickEventArgsSet : IUMDBaseEventArgs
    {
    }
}
