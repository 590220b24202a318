/*
 * Adds a device id, a server URL and an int timeout to the debug flag.
 */
namespace Melteria.Gdpr {
    public interface IGdprRequstsHandlerConfig : IGdprDebugConfig {
        string DeviceId { get; }
        string ServerUrl { get; }
        int Timeout { get; }
    }
}
