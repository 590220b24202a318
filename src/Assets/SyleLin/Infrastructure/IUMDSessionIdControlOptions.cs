/*
 * Holds a settable session id; uint? lets the id be absent (null) as well as hold any uint value.
 */
namespace Assets.SyleLin.Infrastructure
{
    public interface IUMDSessionIdControlOptions
    {
        uint? SessionId { get; set; }
    }
}
