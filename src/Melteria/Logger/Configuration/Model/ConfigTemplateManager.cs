using UnityEngine;

namespace Melteria.Logger.Configuration.Model
{
    /// <summary>
    /// Named logger configuration templates, kept as assets under Resources/LoggerConfigs. An
    /// unknown name gives null.
    /// </summary>
    public static class ConfigTemplateManager
    {
        private const string TEMPLATES_FOLDER = "LoggerConfigs/";

        public static LoggerConfigurationData GetConfig(string name)
        {
            var config = Resources.Load<LoggerConfigurationData>(TEMPLATES_FOLDER + name);
            if (config == null)
            {
                Debug.LogErrorFormat("Logger config template {0} not found", name);
            }
            return config;
        }
    }
}
