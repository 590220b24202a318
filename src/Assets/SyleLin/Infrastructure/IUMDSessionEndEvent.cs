using Assets.SyleLin.Interfaces;

namespace Assets.SyleLin.Infrastructure
{
    /// <summary>
    /// The event logged when a session ends: how long it lasted and why it ended.
    /// </summary>
    public interface IUMDSessionEndEvent : IUMDBaseEvent
    {
        double Duration { get; }
        UMDSessionTimeoutReason Reason { get; }
    }
}
