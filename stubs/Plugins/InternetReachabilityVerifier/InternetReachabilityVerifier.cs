// Stand-in for the Internet Reachability Verifier plug-in: a network check that always reports the net as verified.
using System.Collections;

public class InternetReachabilityVerifier
{
    public enum Status
    {
        NetVerified
    }

    public delegate void StatusChangedDelegate(Status newStatus);

    private static InternetReachabilityVerifier instance;

    public StatusChangedDelegate statusChangedDelegate;

    public static InternetReachabilityVerifier Instance
    {
        get { return instance ?? (instance = new InternetReachabilityVerifier()); }
    }

    public Status status
    {
        get { return Status.NetVerified; }
    }

    /// <summary>Ends at once: the status is already NetVerified.</summary>
    public IEnumerator waitForNetVerifiedStatus()
    {
        yield break;
    }
}
