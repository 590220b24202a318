/*
 * Creates the server config manager on Initialize and immediately starts its server update. Each
 * call replaces the previous manager, and ConfigManager stays null until the first call.
 */
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.ServerConfig.Logic
{
    public class ConfigController : PermanentSingleton<ConfigController>, IConfigController
    {
        private IServerConfigManager _configManager;

        public IServerConfigManager ConfigManager { get { return _configManager; } }

        public void Initialize(string server, string device)
        {
            _configManager = CreateConfigManager(server, device);
            ConfigManager.UpdateFromServer();
        }

        private IServerConfigManager CreateConfigManager(string server, string device)
        {
            var congigManager = new ServerConfigManager(server, device);
            return congigManager;
        }
    }
}
