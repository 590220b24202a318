/*
 * Reasons a session end is reported: a pause that outlasted the timeout, or a run that stopped
 * without pausing.
 */
namespace Assets.SyleLin.Infrastructure
{
    public enum UMDSessionTimeoutReason
    {
        Timeout,
        UnexpectedAppExit
    }
}
