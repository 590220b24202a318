/*
 * Plain data carriers for session analytics: a parameter bag for a session ending, and two event
 * objects that implement the session event interfaces. Each value is set once through a
 * constructor and exposed with a private setter. Each event reports a fixed event type from its
 * getter.
 */
namespace Assets.SyleLin.Infrastructure
{
    using Const;
    using Interfaces;
    using Interfaces.StandartEvents;

    public class UMDSessionEndParams
    {
        public UMDSessionEndParams(double timestamp, double duration, UMDSessionTimeoutReason reason,
            UMDOptionsSerializable options)
        {
            Timestamp = timestamp;
            Duration = duration;
            Reason = reason;
            Options = options;
        }

        public double Timestamp { get; private set; }

        public double Duration { get; private set; }

        public UMDSessionTimeoutReason Reason { get; private set; }

        public UMDOptionsSerializable Options { get; private set; }
    }

    /// <summary>
    /// The type is always SessionEnd. Only duration and reason are passed in; the timestamp and
    /// options held by the parameter class are not carried here.
    /// </summary>
    public class UMDSessionEndEvent : IUMDSessionEndEvent
    {
        public UMDSessionEndEvent(double duration, UMDSessionTimeoutReason reason)
        {
            Duration = duration;
            Reason = reason;
        }

        public UMDDefaultEventTypes EventType { get { return UMDDefaultEventTypes.SessionEnd; } }

        public double Duration { get; private set; }

        public UMDSessionTimeoutReason Reason { get; private set; }
    }

    public class UMDSessionStartEvent : IUMDSessionStartEvent
    {
        public UMDDefaultEventTypes EventType { get { return UMDDefaultEventTypes.SessionStart; } }
    }
}
