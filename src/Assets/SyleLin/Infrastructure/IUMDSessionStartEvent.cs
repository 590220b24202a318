using Assets.SyleLin.Interfaces;

namespace Assets.SyleLin.Infrastructure
{
    /// <summary>
    /// The event logged when a session starts.
    /// </summary>
    public interface IUMDSessionStartEvent : IUMDBaseEvent
    {
    }
}
