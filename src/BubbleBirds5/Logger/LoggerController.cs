/*
 * Builds the logging pipeline from one configuration: a log filter, two log providers (the Unity
 * one and a custom one built with that filter) and four outputs (file, server upload, Fabric and
 * on-screen UI), which are then handed together to LoggerFabric.CreateLogger. The file output and
 * the server uploader share the same log folder, and the archiver and the uploader share the
 * archive folder, both under LoggerSettings.SaveFilePath. Initialize must run before Dispose,
 * which uses the Unity provider that Initialize creates.
 */
using System.Collections.Generic;
using BubbleBirds5.Model;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using Melteria.Logger.Configuration.Model;
using Melteria.Logger.Logic;
using Melteria.Logger.Logic.LogOutput;
using Melteria.Logger.Logic.LogProvider;

namespace BubbleBirds5.Logger
{
    public class LoggerController : PermanentSingleton<LoggerController>
    {
        private UnityLogProvider _unityLogProvider;
        /// <summary>
        /// Providers and outputs accumulate here; the lists are never cleared, so each further
        /// Initialize call appends another full set.
        /// </summary>
        private List<ILogProvider> _logProviders = new List<ILogProvider>();
        private List<ILogOutput> _logOutputs = new List<ILogOutput>();
        private string _nameConfig = string.Empty;
        
        #region props

        public ILogFilter LogFilter { get; private set; }
        public CustomLogProvider Logger { get; private set; }
        public UploadLogToServerOutput ServerLogUploader { get; private set; }
        public UILogOutput UILog { get; private set; }

        public string NameConfig => _nameConfig;

        #endregion
           
        #region public methods

        public override void Dispose()
        {
           _unityLogProvider.Dispouse();
            base.Dispose();
        }

        /// <summary>
        /// A null config logs an error and returns before anything is created, leaving every
        /// property null and both lists empty.
        /// </summary>
        public void Initialize(LoggerConfigurationData config, int currentSession, string userId, string serverUrl)
        {
            if (config == null) {
                Debug.LogError("Error initialize logger! Config is null");
                return;
            }
            
            Debug.LogFormat("Logger initialize config : {0}", config.name);
            _nameConfig = config.name;

            var saveFilePath = $"{LoggerSettings.SaveFilePath}/LogFiles";
            var saveArchivePath = $"{LoggerSettings.SaveFilePath}/LogArchives";

            // The filter is created first because the custom provider below is built with it, and
            // the same instance goes to CreateLogger.
            LogFilter = LogFilterFabric.CreateLogFilter(config);
            _unityLogProvider = UnityLogProviderFabric.CreateLogProvider(config);
            
            _logProviders.Add(_unityLogProvider);
            Logger = CustomLogProviderFabric.CreateLogProvider(config, LogFilter);
            _logProviders.Add(Logger);
            
            //Создает вывод логов в файл
            _logOutputs.Add(SaveFileLogFabric.CreateLogOutputs(config, saveFilePath, currentSession));

            //Создает обертку для архиватора
            var archiverAdapter = new LZArchiverAdapter(saveArchivePath, currentSession);
           
            ServerLogUploader = UploadFileLogToServerFabric.CreateUploadFileLogToServer(
                config, 
                archiverAdapter, 
                "BBV", 
                userId,
                serverUrl, 
                saveFilePath, 
                saveArchivePath,
                BuildDataSettings.Get.bundleVersion, 
                currentSession);
           
            _logOutputs.Add(ServerLogUploader);

            // The Fabric output is added even when the config disables it; its enabled flag comes
            // from config.FabricOutputEnable.
            _logOutputs.Add(CreateFabricOutput(config));

            UILog = new UILogOutput(true);
            _logOutputs.Add(UILog);
            
            LoggerFabric.CreateLogger(config, LogFilter, _logProviders, _logOutputs);
        }
        #endregion

        #region private methods
        
        /// <summary>
        /// Создает вывод логов в Fabric
        /// </summary>
        private FabricLogOutput CreateFabricOutput(LoggerConfigurationData config)
        {
            FabricLogOutput fabricOutput = new FabricLogOutput(config.FabricOutputEnable);

            return fabricOutput;
        }

        #endregion
    }
}
