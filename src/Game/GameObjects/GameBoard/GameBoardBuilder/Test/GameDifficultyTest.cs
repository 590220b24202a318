/*
 * A scene harness for driving GameDifficultyController by hand. Start sets up the file-exchange
 * server and the server config, whose callback initializes logging and content. Init then wires
 * the controller to a test provider backed by input fields. The public button methods report
 * round-end and ConnectToFacebook events, backdate the stored launch date, switch the test divider
 * and wipe PlayerPrefs, logging analytics before and after each round. OnDestroy resets the
 * controller so its state is saved.
 */
using System;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Common;
using static BubbleBirds5.GlobalEvents.GE_Game;
using BubbleBirds5.Logger;
using BubbleBirds5.ServerConfig.Logic;
using BubbleBirds5.Settings;
using UnityEngine;
using UnityEngine.UI;
using CalveVel.Download;
using CalveVel.Download.ContentReceiver;
using CalveVel.Helpers.FileSystem;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF;
using Calvevel.Xsf;
using Melteria.Logger.Configuration.Model;
using Melteria.Logger.Logic.LogOutput;
using Melteria.Logger.Logic.LogProvider;

namespace Game.GameObjects.GameBoard.GameBoardBuilder.Test
{
    public class GameDifficultyTest : MonoBehaviour, IUILogView
    {
        private const string ConfigBaseUrl = "https://game-config.example";

        [SerializeField] private InputField _currentLevel;
        [SerializeField] private InputField _lastLevel;
        [SerializeField] private Dropdown _abTest;

        private IGameDifficultyController _gameDifficultyController;
        private LevelInfoProviderTest _levelInfoProvider;
        private CustomLogProvider _logger;

        /// <summary>
        /// Reads the logger from the LoggerController that OnInitConfig initializes, and registers
        /// this object as a UI log view.
        /// </summary>
        public void Init()
        {
            _logger = PermanentSingleton<LoggerController>.Instance.Logger;
            PermanentSingleton<LoggerController>.Instance.UILog.RegisterView(this);

            _levelInfoProvider = new LevelInfoProviderTest();
            _levelInfoProvider.Init(_currentLevel, _lastLevel);
            _gameDifficultyController = new GameDifficultyController();
            // The controller reads PlayerPrefs and the launch date during this call, so backdating
            // has to happen before it.
            _gameDifficultyController.Init(_levelInfoProvider, _logger);
        }

        public void LevelWin()
        {
            UnityEngine.Debug.LogFormat("<color=green>======Level {0}======</color>", _levelInfoProvider.GetCurrentLevelNumber());
            // Logs level_start analytics with the level's current modifier before the round-end
            // event is reported.
            LogLEvelAnalytics(false);
            UnityEngine.Debug.Log("<color=green>=WIN=</color>");

            EndRoundGame eventParams = new EndRoundGame();
            eventParams.isWin = true;
            eventParams.type = BubbleBirds5.Model.Level.LevelGoal.Cages;
            GEvents.Report(eventParams);
            
            // With levelEnd true, the analytics show the modifier captured during the round,
            // because a win has already cleared the current one.
            LogLEvelAnalytics(true);
            UnityEngine.Debug.Log("<color=green>====================</color>");
            
            // Advances the current-level field so the next round is the following level. A loss
            // leaves the field unchanged for a retry.
            _currentLevel.text = (_levelInfoProvider.GetCurrentLevelNumber() + 1).ToString();
        }

        public void LevelLose()
        {
            UnityEngine.Debug.LogFormat("<color=red>======Level {0}======</color>", _levelInfoProvider.GetCurrentLevelNumber());
            LogLEvelAnalytics(false);
            UnityEngine.Debug.Log("<color=red>=LOSE=</color>");

            EndRoundGame eventParams = new EndRoundGame();
            eventParams.isWin = false;
            eventParams.type = BubbleBirds5.Model.Level.LevelGoal.Cages;
            GEvents.Report(eventParams);
            
            LogLEvelAnalytics(true);
            UnityEngine.Debug.Log("<color=red>====================</color>");
        }

        public void ConnectFb()
        {
            UnityEngine.Debug.Log("==========FB===========");

            ConnectToFacebook eventParams = new ConnectToFacebook();
            eventParams.sender = this;
            GEvents.Report(eventParams);
        }

        public void WaitDays()
        {
            UnityEngine.Debug.Log("===========DATE==========");

            // Writes the key GameDifficultyModifier reads, dated seven days back to meet
            // SIMPLICITY_DAYS_COUNT. It takes effect only if that singleton has not yet cached its
            // date, and that singleton's Dispose overwrites the key with today.
            PlayerPrefs.SetString("previousSessionDate", DateTime.Now.AddDays(-7).ToString("d"));
        }

        public void UpdateABTest()
        {
            // Dropdown index 0, 1 and anything else map to dividers 1, -1 and 2, which Init's log
            // labels groups a, b and c. CalculateNewDifficulty reads the divider on each call, so
            // a change applies from the next first-attempt win.
            if (_abTest.value == 0)
            {
                BubbleBirds5.ABTest.ABTestController.Parametres.SetTestMinDifficultyDivider(1);
                UnityEngine.Debug.LogFormat("Set group A");
            }
            else if (_abTest.value == 1)
            {
                BubbleBirds5.ABTest.ABTestController.Parametres.SetTestMinDifficultyDivider(-1);
                UnityEngine.Debug.LogFormat("Set group B");
            }
            else
            {
                BubbleBirds5.ABTest.ABTestController.Parametres.SetTestMinDifficultyDivider(2);
                UnityEngine.Debug.LogFormat("Set group C");
            }
        }
        
        public void ClearPrefs()
        {
            // Deletes every key, but the controller's in-memory state is written back when Reset
            // runs from OnDestroy.
            PlayerPrefs.DeleteAll();
            UnityEngine.Debug.LogFormat("Prefs cleared");
        }
        
        /// <inheritdoc />
        public void ShowLog(LogType type, string tag, string log)
        {
        }

        /// <summary>
        /// Prepares only the infrastructure here. The controller is created by the public Init.
        /// </summary>
        private void Start()
        {
            InitXSF();
            InitLogger();
        }

        private void OnDestroy()
        {
            // Reset runs only if Init created the controller. It unsubscribes the handlers and
            // saves the state to PlayerPrefs.
            if (_gameDifficultyController != null)
            {
                _gameDifficultyController.Reset();
            }
        }
        
        private void InitLogger()
        {
            PermanentSingleton<ConfigController>.Instance.Initialize(ConfigBaseUrl,
                UIDUtility.GetDeviceID(), GameplaySettings.Crashlytics.KeyDefaultConfig, OnInitConfig);
        }
        
        /// <summary>
        /// Конфиг из сервера скачан или не найден.
        /// </summary>
        private void OnInitConfig()
        {
            IServerConfigManager config = PermanentSingleton<ConfigController>.Instance.ConfigManager;
            LoggerConfigurationData loggerConfig;
            // Uses the server parameters when they are present, otherwise the built-in Default
            // template.
            if (config.IsExistParams)
            {
                loggerConfig = LoggerConfigurationFabric.CreateConfig(config);
            }
            else
            {
                loggerConfig = ConfigTemplateManager.GetConfig("Default");
            }

            // Контроллер логгирования
            PermanentSingleton<LoggerController>.Instance.Initialize(loggerConfig, GameplaySettings.Common.NumberLaunchSession,
                UIDUtility.GetDeviceID(), ConfigBaseUrl);

            // Менеджер контента
            PermanentSingleton<ContentController>.Instance.Initialize(null, new ContentVersionBundleProvider());
        }
        
        /// <summary>
        /// Инициализация XSF обменника
        /// </summary>
        private void InitXSF()
        {
            // Объект платформы обменивания файлами
            CustomXsfServer xsf = new GameObject("XsfServer").AddComponent<CustomXsfServer>();
            // Keeps the server object alive across scene loads.
            DontDestroyOnLoad(xsf.gameObject);
            xsf.Init(new XsfInteractionDependency(), null);
            // Установка зависимости HttpManager
            FileManager fileManager = new FileManager();
            fileManager.Init(xsf, new FileVersionManager());
            PermanentSingleton<XSFHttpManager>.Instance.SetDependency(xsf, fileManager);
        }

        private void LogLEvelAnalytics(bool levelEnd)
        {
            // levelEnd is passed as getPreviousDiffMod, so the end-of-round line reports the
            // modifier the round was played with.
            var analyticsData = _gameDifficultyController.GetGeneratorAnalyticsData(_levelInfoProvider.GetCurrentLevelNumber(), levelEnd);
            string generatorData =
                $"difficulty_adaptation: {analyticsData.DifficultyAdoptation}, default_base {analyticsData.DefaultBase}, current_base {analyticsData.CurrentBase}, series_of_victories {analyticsData.WinChainCount}";
            generatorData =
                $"{generatorData}, series_of_losses {analyticsData.LoseCount}, default_difficulty {analyticsData.Difficulty}";
            _logger.LogFormat(this, "{0}. {1}", !levelEnd ? "level_start" : "level_end", generatorData);
        }
    }
}
