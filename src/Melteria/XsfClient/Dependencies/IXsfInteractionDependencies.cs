/*
 * Settings the host app supplies to the client: server address and version, app name, platform,
 * three identifiers, a Facebook token and persistent storage.
 */
namespace Melteria.XsfClient.Dependencies
{
    public interface IXsfInteractionDependencies
    {
        string ServerUrl { get; }
        string ServerVersion { get; }
        string AppName { get; }
        IDataStorage DataStorage { get; }
        string Platform { get; }
        string InfinarioId { get; }
        string AnalyticId { get; }
        string DeviceId { get; }
        string FacebookToken { get; }
    }
}
