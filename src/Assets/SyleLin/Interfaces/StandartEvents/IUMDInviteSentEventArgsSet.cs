namespace Assets.SyleLin.Interfaces.StandartEvents
{
    /// <summary>
    /// Parameters for InviteSentEvent; the game sets none of them.
    /// </summary>
    public interface IUMDInviteSentEventArgsSet : IUMDBaseEventArgs
    {
    }
}
