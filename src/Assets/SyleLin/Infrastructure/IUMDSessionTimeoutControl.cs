/*
 * Exposes a session timeout value that can be read and set.
 */
namespace Assets.SyleLin.Infrastructure
{
    public interface IUMDSessionTimeoutControl
    {
        double SessionTimeout { get; set; }
    }
}
