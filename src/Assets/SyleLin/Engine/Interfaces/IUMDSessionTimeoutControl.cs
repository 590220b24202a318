/*
 * Exposes a read-write session timeout held as a double.
 */
namespace Assets.SyleLin.Engine.Interfaces
{
    public interface IUMDSessionTimeoutControl
    {
        double SessionTimeout { get; set; }
    }
}
