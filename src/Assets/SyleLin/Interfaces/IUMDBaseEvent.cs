/*
 * Smallest event contract: an object reporting its UMDDefaultEventTypes kind, as accepted by
 * IUMD.LogEvent(IUMDBaseEvent).
 */
using Assets.SyleLin.Const;

namespace Assets.SyleLin.Interfaces
{
    public interface IUMDBaseEvent
    {
        UMDDefaultEventTypes EventType { get; }
    }
}
