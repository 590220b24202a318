/*
 * Initialized with server and device strings, it then exposes an IServerConfigManager.
 */
namespace BubbleBirds5.ServerConfig.Logic {
    public interface IConfigController {
        void Initialize(string server, string device);
        IServerConfigManager ConfigManager { get; }
    }
}
