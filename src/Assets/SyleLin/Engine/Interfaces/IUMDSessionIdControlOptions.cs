/*
 * Supplies a string session id, unlike the uint in IUMDOptions.
 */
namespace Assets.SyleLin.Engine.Interfaces
{
    public interface IUMDSessionIdControlOptions
    {
        string SessionId { get; }
    }
}
