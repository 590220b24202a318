/*
 * Sets up the start scene in order: frame rate and touch input, the launch counter, remote config,
 * the logger, audio, and finally the application start. The logger depends on this order, because
 * it reads the config initialized just before it and is given the launch number after it has been
 * incremented.
 */
using BubbleBirds5.Controller;
using CalveVel.Application;
using static BubbleBirds5.Settings.GameplaySettings;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using AppEngine.SceneInitializer;

using CalveVel.Helpers.XSF;
using BubbleBirds5.ServerConfig.Logic;
using BubbleBirds5.Model;
using BubbleBirds5.Logger;
using Melteria.Logger.Configuration.Model;

namespace AppEngine.SceneInit
{
    public class StartSceneInitializer : SceneInitializerBase
    {
        [SerializeField] private ApplicationStart _appStart;

        [SerializeField] AudioManager _audioManager;
        [SerializeField] AudioLoader _audioLoader;

        public override void Init()
        {
            Application.targetFrameRate = 60;
            Input.multiTouchEnabled = true;
            // This is incremented before InitLogger runs, so the logger receives the count that
            // includes this launch.
            Common.NumberLaunchSession++;

            var configController = PermanentSingleton<ConfigController>.Instance;
            configController.Initialize(XSFHttpConsts.XSF_URL, UIDUtility.GetDeviceID());

            InitLogger();

            _audioManager.Initialize();
            _audioLoader.Initialize();

            // This runs last, once config, logging and audio are ready.
            _appStart.InvokeStart();
        }
        
        private void InitLogger()
        {
            var serverConfigManager = PermanentSingleton<ConfigController>.Instance.ConfigManager;
            LoggerConfigurationData logConfig;

            // Uses logger parameters from the server config when it has them, otherwise the
            // "Default" template.
            if (serverConfigManager.IsExistParams)
            {
                logConfig = LoggerConfigurationFabric.CreateConfig(serverConfigManager);
            }
            else
            {
                logConfig = Melteria.Logger.Configuration.Model.ConfigTemplateManager.GetConfig("Default");
            }

            int numberLaunchSession = Common.NumberLaunchSession;
            PermanentSingleton<LoggerController>.Instance.Initialize(logConfig, numberLaunchSession, UIDUtility.GetDeviceID(), 
                XSFHttpConsts.XSF_URL);
        }
    }
}
