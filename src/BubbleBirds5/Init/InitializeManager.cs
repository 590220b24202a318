/*
 * Runs the game's startup as one chain of callbacks and coroutines, from Awake until the first
 * scene is loaded. InitProgressLoading builds a weighted progress tree before anything else runs.
 * The rest of the startup fills one node of that tree per finished stage and logs a step to
 * analytics. The stages run in a fixed order: anonymous authorization, the GDPR check, mandatory
 * content, levels, shop, purchases, server time, profile, content for the profile's location, user
 * info, A/B tests, materials, GPGS, version update, challenges, items, ads and offers. The order
 * matters because each stage is started only from the previous stage's callback. Shared state ties
 * the stages together: the step counter, the stored mandatory-pack request, the background flag
 * and the captured profile settings.
 */
using System;
using System.IO;
using System.Text;
using Assets.Scripts.CardsScreen.DataBase;
using Assets.Scripts.Core.Controllers;
using Assets.Scripts.Core.Interfaces;
using Assets.Scripts.CalveVel.Download;
using BubbleBirds5.Controller;
using BubbleBirds5.GPGS;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Logger;
using BubbleBirds5.ProgressBar.Logic;
using BubbleBirds5.Test;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using Fabric.Crashlytics;
using UnityEngine;
using Boomlagoon.JSON;
using CalveVel.Analitycs;
using CalveVel.Analitycs.Wrappers;
using CalveVel.Controller;
using CalveVel.Download;
using CalveVel.Download.Model;
using CalveVel.Helpers.Network;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF;
using CalveVel.Model.GamePurchases;
using CalveVel.Model.Shop;
using CalveVel.Notifications;
using CalveVel.Users;
using Controller;
using CalveVel.Helpers.GDPR;

namespace BubbleBirds5.Init
{
    /// <summary>
    /// Scene component that drives startup. Awake starts the whole chain, so exactly one instance
    /// should sit in the loading scene.
    /// </summary>
    public class InitializeManager : MonoBehaviour
    {
        /// <summary>
        /// Set in the inspector. CheckAppState calls it without a null check, so the chain stops
        /// with an exception if it is left empty.
        /// </summary>
        [SerializeField]
        private GdprManager _gdprManager;

        
        
        /// <summary>
        /// Written by OnApplicationPause and polled by CheckAppState, which holds the anonymous
        /// authorization back while the app is paused.
        /// </summary>
        private bool _isBackground;
        /// <summary>
        /// Captured in ProcessLoadedProfile and applied to the AudioManager again in LoadNextScene
        /// on launches that are not the first.
        /// </summary>
        private CalveVel.Profile.PlayerSettingsComponent _settings;

        /// <summary>
        /// Read again by LoadMandatoryPack, so a retry from an error dialog asks for the same pack
        /// as the failed request.
        /// </summary>
        private int _mandatoryPackId;       // Id пака с обязательным контентом для загрузки
        /// <summary>
        /// Only one mandatory-content request can be pending at a time. A second
        /// GetMandatoryContent call overwrites both this field and the pack id.
        /// </summary>
        private Action _storedNextAction;   // nextAction сохраняется, чтобы не протаскивать его через все методы загрузки обязательного контента

        private bool _enableLog;//разрешить запись в лог
        private Melteria.DebugConfig.IDebugConfigImp _debugConfig;

        #region|-----------------------------Прогресс лоадинги-------------------------------------

        /// <summary>
        /// Only a first launch creates _loadContent1 and _loadContent2, so they stay null
        /// otherwise. LoadMap and ProcessLoadedProfile check them for null before updating.
        /// </summary>
        private IProgressItem _loadContent1;
        private IProgressItem _loadContent2;
        private IProgressItem _checkAppState;
        /// <summary>
        /// The two TimerProgress items are started before a wait and stopped in its callback, so
        /// the bar can move while no result has arrived yet.
        /// </summary>
        private TimerProgress _checkGdpr;
        private TimerProgress _mandatoryContent;
        private IProgressItem _loadMap;
        private IProgressItem _loadShopItems;
        private IProgressItem _loadPurchaseContainer;
        private IProgressItem _getTime;

        private IProgressItem _loadProfile;
        private IProgressItem _getUserInfo;
        private IProgressItem _abTestInit;
        private IProgressItem _loadMaterials;

        private IProgressItem _initUpdateVersion;
        private IProgressItem _initializeGpgs;
        private IProgressItem _initChallenges;
        private IProgressItem _initRewardsAds;
        private IProgressItem _initOffers;
        #endregion

        /// <summary>
        /// Reading this property changes state: each read adds one to _stepNumber and returns the
        /// new value. The first read returns 1. Every LogInitalLoading call therefore gets the next
        /// number in call order. Stages that are skipped shift the later numbers. For example,
        /// loadContent1 is logged only on a first launch, so on later launches the next logged step
        /// takes its number.
        /// </summary>
        private int StepNumber
        {
            get
            {
                _stepNumber++;
                return _stepNumber;
            }
        }

        /// <summary>
        /// Registered and resolved in StartInit and used only by InitializeGpgs.
        /// </summary>
        private IPlayGameManager _playGameManager;
        /// <summary>
        /// Assigned in StartInit. OnApplicationPause also uses it, which works because Awake runs
        /// StartInit synchronously before any pause event can arrive.
        /// </summary>
        private Melteria.Logger.Logic.LogProvider.CustomLogProvider _logger;
		/// <summary>
		/// Backing counter for StepNumber. It starts at 0 and is never reset, so the numbers grow
		/// across the whole startup.
		/// </summary>
		private int _stepNumber;
		private int _lastLocation;

        /// <summary>
        /// Order matters here. The progress items must exist before StartInit's coroutine and
        /// callbacks update them.
        /// </summary>
        private void Awake()
        {
            InitProgressLoading();

            // Shows the loading screen, which stays up until LoadNextScene hides it at the end of
            // the chain.
            PermanentSingleton<LoadingController>.Instance.Show("InitializeManager", "Awake", false);
            PermanentSingleton<LoadingController>.Instance.View.ShowActionLabel(false);

            // Initializes DOTween with recycling and safe mode on, and a capacity of 200 tweeners
            // and 50 sequences. LoadNextScene raises this to 2000 and 100 before the game scenes
            // load.
            DOTween.Init(true, true, null).SetCapacity(200, 50);
            StartInit();
        }

        /// <summary>
        /// Инициализирует основные объекты
        /// </summary>
        private void StartInit()
        {
            // Fetches the logger first, because every later step logs through _logger.
            _logger = PermanentSingleton<LoggerController>.Instance.Logger;
            _logger.Log(this, "InitializeManager StartInit");

            //Часть кода вынес из BuildDataSettingsEditorWindow
            var path = string.Format("{0}{1}", Application.persistentDataPath, LogConsts.ConfigPath);
            // An optional JSON config under the persistent data path can switch the build's log
            // flags. A missing file changes nothing.
            if (File.Exists(path))
            {
                // A null result from Parse is skipped by the check below, leaving the build
                // settings untouched.
                JSONObject JSON = JSONObject.Parse(File.ReadAllText(path));
                if (JSON != null)
                {
                    // Each key overrides its flag only if it is present. Keys that are absent keep
                    // their current BuildDataSettings values.
                    if (JSON.ContainsKey("UnityLog enabled"))
                        BuildDataSettings.Get.defineLogActive = JSON.GetBoolean("UnityLog enabled");

                    if (JSON.ContainsKey("AdLog enabled"))
                        BuildDataSettings.Get.defineAdLogActive = JSON.GetBoolean("AdLog enabled");

                    if (JSON.ContainsKey("CPLog enabled"))
                        BuildDataSettings.Get.defineCPLogActive = JSON.GetBoolean("CPLog enabled");

                    if (JSON.ContainsKey("StackTrace enabled"))
                        BuildDataSettings.Get.defineSTraceActive = JSON.GetBoolean("StackTrace enabled");
                }
            }

            // The test config is initialized only when it is active, before any service
            // registration, so later steps can see its values.
            if (TestConfigManager.IsActiveTestConfig)
                PermanentSingleton<TestConfigManager>.Instance.Initialize();


            // Registers the implementation and resolves it at once. The instance is kept for the
            // GPGS step much later in the chain.
            ServiceLocator.ServiceLocator.Register<IPlayGameManager, PlayGameManager>();
            _playGameManager = ServiceLocator.ServiceLocator.Resolve<IPlayGameManager>();

            // The network state is checked here, ahead of CheckAppState, which reads
            // IsNetworkAvailable after its first one-second wait.
            PermanentSingleton<XSFNetworkManager>.Instance.CheckNetworkState();
            InitAnalytics();

            // Runs as a coroutine because the authorization request and the background wait both
            // span several frames.
            StartCoroutine(CheckAppState());
        }

        /// <summary>
        /// Authorize anonym-user
        /// </summary>
        private System.Collections.IEnumerator CheckAppState()
        {
            // Every exit from this coroutine ends in the GDPR check. The network request is made
            // only when a network is available.
            _logger.LogFormat(this, "CheckAppState");
            // A fixed one-second delay comes before any authorization attempt.
            yield return new WaitForSeconds(1);

            // Polls every 0.2 seconds while the app is paused. For example, a one-second pause
            // adds about five extra yields before the request.
            while (_isBackground)
                yield return new WaitForSeconds(0.2f);

            // The device ID serves as the token and both analytics IDs in the request. It is also
            // passed on to the GDPR check.
            var deviceID = UIDUtility.GetDeviceID();
            if (PermanentSingleton<XSFNetworkManager>.Instance.IsNetworkAvailable)
            {
                // The later assignment always replaces this initial value, so the request always
                // sends "googleplay".
                var platform = "undefined";

                platform = "googleplay";
                
                if (BuildDataSettings.Get.LogNetworkActivity)
                    Debug.Log(string.Format("{0:hh:mm:ss}", DateTime.Now) + "<color=yellow>Anon auth: " + deviceID + "</color>");

                    // Form-encoded body. The device ID is inserted as is, without escaping.
                    var registrationParams = string.Format("_anonymous=1&platform={0}&token={1}&analytics_user_id={2}&infinario_user_id={3}", platform, deviceID, deviceID, deviceID);
                    // Unity's WWW with a byte array body sends a POST to the profile server's
                    // anonymous authorization path. The body is ASCII-encoded.
                    var anonRegistrationRequest = new WWW(string.Format("{0}{1}", XSFProfileConsts.XSF_PROFILE_ACTION_1_URL, "/authorize/mobile/anonymous"), Encoding.ASCII.GetBytes(registrationParams));
                    // Yields one frame at a time until the request completes. Nothing here cancels
                    // it or applies a timeout.
                    while (!anonRegistrationRequest.isDone)
                        yield return null;

                    // The response is only logged. Success or failure does not change the path of
                    // startup.
                    if (BuildDataSettings.Get.LogNetworkActivity)
                        Debug.Log(string.Format("{0:hh:mm:ss}", DateTime.Now) + "<color=yellow>Anon auth responce: " + anonRegistrationRequest.text + "</color>");  
            }

            // Marked complete whether or not a network was available or the request succeeded.
            _checkAppState.UpdateProgress(1);
            
            PermanentSingleton<AnalyticsController>.Instance.LogInitalLoading("checkAppState", StepNumber);

            // The GDPR timer starts before the check and is stopped in StartCheck, the callback
            // passed below.
            _checkGdpr.StartTimer();
            // Control continues in StartCheck once the GdprManager calls back.
            _gdprManager.CheckGdpr(deviceID, StartCheck);
        }

        /// <summary>
        /// Initializes ContentManager
        /// </summary>
        private void StartCheck()
        {
            // Runs as the GDPR callback. It closes the GDPR progress node and opens the timer for
            // mandatory content.
            _logger.LogFormat(this, "StartCheck");
            _checkGdpr.StopTimer();
            _checkGdpr.UpdateProgress(1);
            PermanentSingleton<AnalyticsController>.Instance.LogInitalLoading("checkGdpr", StepNumber);

            // The mandatory-content timer keeps running through content initialization and the
            // first pack load, and LoadMap stops it.
            _mandatoryContent.StartTimer();
            CheckNewVersion(); // для того, чтобы понять, как устанавливалась игра
        }

        /// <summary>
        /// Compares the stored build version with the current bundle version. A changed value marks
        /// an upgrade: it stores the new version and sets the UpdatingGift flag to 1. With no
        /// stored version, as on a first install, the version is written and no gift flag is set.
        /// Content initialization starts in every case.
        /// </summary>
        private void CheckNewVersion()
        {
            _logger.LogFormat(this, "CheckNewVersion");
            if (ObscuredPrefs.HasKey("CurrentGameVersion"))
            {
                if (ObscuredPrefs.GetString("CurrentGameVersion", string.Empty) != BundleConsts.BUNDLE_VERSION)
                {
                    //установился новый билд
                    ObscuredPrefs.SetString("CurrentGameVersion", BundleConsts.BUNDLE_VERSION);
                    ObscuredPrefs.SetInt("UpdatingGift", 1);
                    ObscuredPrefs.Save();
                }
            }
            else
                ObscuredPrefs.SetString("CurrentGameVersion", BundleConsts.BUNDLE_VERSION);
                
            PermanentSingleton<ContentController>.Instance.Initialize(ContentInitCallback);
        }

        /// <summary>
        /// The result flag is not inspected. The first mandatory pack, id 0, is requested either
        /// way, and LoadMap is the next step.
        /// </summary>
        private void ContentInitCallback(bool result)
        {
            // Pack 0 is loaded before levels. ProfileLoadedCallback later requests the pack for
            // the player's current location.
            GetMandatoryContent(0, LoadMap);
        }

		/// <summary>
		/// Called through _storedNextAction once pack 0 is available.
		/// </summary>
		private void LoadMap()
        {
            if (_loadContent1 != null)
            {
                _loadContent1.UpdateProgress(1);
                PermanentSingleton<AnalyticsController>.Instance.LogInitalLoading("loadContent1", StepNumber);
            }
            // Stops the timer started in StartCheck and fills the node, because mandatory content
            // is done at this point.
            _mandatoryContent.StopTimer();
            _mandatoryContent.UpdateProgress(1);

            // Level loading is moved into a coroutine so it can wait for the end of the frame
            // first.
            StartCoroutine(LoadMapCoroutine());
        }

        /// <summary>
        /// Waits one frame end, then hands off to LevelController. Its callback,
        /// LoadLevelsCallback, continues with the shop.
        /// </summary>
        private System.Collections.IEnumerator LoadMapCoroutine()
        {
            _logger.LogFormat(this, "LoadMap");
            yield return new WaitForEndOfFrame();

            PermanentSingleton<LevelController>.Instance.LoadLevels(LoadLevelsCallback);
        }


        /// <summary>
        /// Init Analytics
        /// </summary>
        private void InitAnalytics()
        {
            // Three analytics wrappers are registered under their AnalyticsType keys, and only
            // then is the manager started.
            var appsFlyerWrapper = new AppsFlyerWrapper("APPSFLYER_DEV_KEY", "APP_ID");
            PermanentSingleton<AnalyticsManager>.Instance.AddWrapper(appsFlyerWrapper, AnalyticsType.Appsflyer);

            // The token is chosen by useTestServer, so test builds and live builds report to
            // separate projects.
            var infinarioAnalytcsWrapper = new InfinarioAnalyticsWrapper(BuildDataSettings.Get.useTestServer ? "INFINARIO_TEST_PROJECT_TOKEN" : "INFINARIO_LIVE_PROJECT_TOKEN");
            PermanentSingleton<AnalyticsManager>.Instance.AddWrapper(infinarioAnalytcsWrapper, AnalyticsType.Infinario);

            var ingaAnalyticsWrapper = new IngaAnalyticsWrapper();
            PermanentSingleton<AnalyticsManager>.Instance.AddWrapper(ingaAnalyticsWrapper, AnalyticsType.Inga);

            // Run comes after all AddWrapper calls, and the unique ID is set only after Run.
            PermanentSingleton<AnalyticsManager>.Instance.Run();
            PermanentSingleton<AnalyticsManager>.Instance.SetUniqueId(UIDUtility.GetDeviceID());
        }

        #region |-----------------------------ЛОГИЧЕСКІ МЕТОДИ ІНІЦІАЛІЗАЦІЇ-------------------------------------

        /// <summary>
        /// Builds the progress tree shown on the loading screen. A root LoadingProgress holds
        /// groups built with numeric values. On a first launch these are 60, 20, 25 and 15 for
        /// scene init, content download, transition to game and game init. Otherwise they are 80,
        /// 10 and 10 for scene init, transition to menu and menu init. The stage items all go under
        /// the scene-init group.
        /// </summary>
        private void InitProgressLoading()
        {
            bool iProgress = PermanentSingleton<ProgressBarController>.Instance != null;
            // The first-launch flag is read once here, so the tree's shape is fixed for the rest
            // of this startup.
            bool isFirstLaunch = BubbleBirds5.Settings.GameplaySettings.Common.FirstLaunch;

            LoadingProgress loadingProgress = new LoadingProgress(BubbleBirds5.ProgressBar.Logic.ProgressType.LoadingProgress);

            ProgressGroup root1;
            // Only a first launch gets a download group, holding the two content-download items.
            if (isFirstLaunch)
            {
                root1 = new ProgressGroup(BubbleBirds5.ProgressBar.Logic.ProgressType.initScene, 60);
                ProgressGroup root2 = new ProgressGroup(BubbleBirds5.ProgressBar.Logic.ProgressType.downloadContent, 20);
                loadingProgress.AddProgress(root1);
                loadingProgress.AddProgress(root2);

                ProgressGroup root3 = new ProgressGroup(BubbleBirds5.ProgressBar.Logic.ProgressType.transitionToGame, 25);
                ProgressGroup root4 = new ProgressGroup(BubbleBirds5.ProgressBar.Logic.ProgressType.initGame, 15);

                loadingProgress.AddProgress(root3);
                loadingProgress.AddProgress(root4);

                // These two items exist only on this branch, which is why their later updates are
                // guarded by null checks.
                _loadContent1 = new SimpleProgress(BubbleBirds5.ProgressBar.Logic.ProgressType.downloadContent1);
                _loadContent2 = new SimpleProgress(BubbleBirds5.ProgressBar.Logic.ProgressType.downloadContent2);
                root2.AddProgress(_loadContent1);
                root2.AddProgress(_loadContent2);
            }
            else
            {
                // Launches that are not first launches have no download group, and the scene-init
                // group gets the larger value of 80.
                root1 = new ProgressGroup(BubbleBirds5.ProgressBar.Logic.ProgressType.initScene, 80);
                ProgressGroup root3 = new ProgressGroup(BubbleBirds5.ProgressBar.Logic.ProgressType.transitionToMenu, 10);
                ProgressGroup root4 = new ProgressGroup(BubbleBirds5.ProgressBar.Logic.ProgressType.initMenu, 10);

                loadingProgress.AddProgress(root1);
                loadingProgress.AddProgress(root3);
                loadingProgress.AddProgress(root4);
            }

            // The stage items below are created the same way on both branches, so every later
            // UpdateProgress call has a target.
            _checkAppState = new SimpleProgress(BubbleBirds5.ProgressBar.Logic.ProgressType.checkAppState);
            // TimerProgress items take an extra float, 2.0 for the GDPR check and 3.0 for
            // mandatory content.
            _checkGdpr = new TimerProgress(BubbleBirds5.ProgressBar.Logic.ProgressType.checkGdpr, 2.0f);
            _mandatoryContent = new TimerProgress(BubbleBirds5.ProgressBar.Logic.ProgressType.mandatoryContent, 3.0f);
            _loadMap = new SimpleProgress(BubbleBirds5.ProgressBar.Logic.ProgressType.loadMap);
            _loadShopItems = new SimpleProgress(BubbleBirds5.ProgressBar.Logic.ProgressType.loadShopItems);
            _loadPurchaseContainer = new SimpleProgress(BubbleBirds5.ProgressBar.Logic.ProgressType.loadPurchaseContainer);
            _getTime = new SimpleProgress(BubbleBirds5.ProgressBar.Logic.ProgressType.getTime);

            _loadProfile = new SimpleProgress(BubbleBirds5.ProgressBar.Logic.ProgressType.loadProfile);
            _getUserInfo = new SimpleProgress(BubbleBirds5.ProgressBar.Logic.ProgressType.getUserInfo);
            _abTestInit = new SimpleProgress(BubbleBirds5.ProgressBar.Logic.ProgressType.abTestInit);
            _loadMaterials = new SimpleProgress(BubbleBirds5.ProgressBar.Logic.ProgressType.loadMaterials);

            _initUpdateVersion = new SimpleProgress(BubbleBirds5.ProgressBar.Logic.ProgressType.initUpdateVersion);
            _initializeGpgs = new SimpleProgress(BubbleBirds5.ProgressBar.Logic.ProgressType.initializeGPGS);
            _initChallenges = new SimpleProgress(BubbleBirds5.ProgressBar.Logic.ProgressType.initChallenges);
            _initRewardsAds = new SimpleProgress(BubbleBirds5.ProgressBar.Logic.ProgressType.initRewardsAds);
            _initOffers = new SimpleProgress(BubbleBirds5.ProgressBar.Logic.ProgressType.initOffers);


            //init#1+++++++++++++++++++++++++++++++
            root1.AddProgress(_checkAppState);
            // Items are added in the order the startup chain reaches them.
            root1.AddProgress(_checkGdpr);
            root1.AddProgress(_mandatoryContent);
            root1.AddProgress(_loadMap);
            root1.AddProgress(_loadShopItems);
            root1.AddProgress(_loadPurchaseContainer);
            //---------------------------------------
            root1.AddProgress(_getTime);
            root1.AddProgress(_loadProfile);
            root1.AddProgress(_getUserInfo);
            root1.AddProgress(_abTestInit);

            //init#2+++++++++++++++++++++++++++++++
            root1.AddProgress(_initUpdateVersion);
            root1.AddProgress(_initializeGpgs);
            root1.AddProgress(_initChallenges);
            root1.AddProgress(_initRewardsAds);
            root1.AddProgress(_initOffers);

            // Without a ProgressBarController the tree is still built and updated, but it is never
            // attached for display.
            if (PermanentSingleton<ProgressBarController>.Instance != null)
            {
                PermanentSingleton<ProgressBarController>.Instance.AddProgress(loadingProgress);
            }
        }

        /// <summary>
        /// Обработчик события загрузки профиля
        /// </summary>
        private void ProfileLoadedCallback(Model.Profile.Profile profile)
        {
            // Validates the profile's progress before its map progress is read, so the location
            // below is worked out from validated data.
            PermanentSingleton<ProfileController>.Instance.ValidateProfileProgress();
            Model.Map.MapProgress progress = profile.GetMapProgress();
            // Uses the last map element to find the player's current level and the location that
            // contains it.
            var currentLevel = progress.Last;
            int currentLevelNumber = currentLevel.GetLevelNumber();
            Assets.Scripts.CardsScreen.Model.LocationStaticData currentLocationStaticData = LocationDataBase.Instance.GetLocationStaticDataByLevel(currentLevelNumber);
            int locationId = currentLocationStaticData.LocationID;
            // A location counts as finished when its last level is in the Finished state.
            bool locationOpen = (currentLevel.State == Model.Map.MapElementProgressState.Finished);
            // The player moves on to the next location only when the current level is the
            // location's final level, that level is finished, and the location is not the last
            // one. For example, a finished final level of location 3, with later locations
            // existing, gives locationId 4.
            if (currentLevelNumber == currentLocationStaticData.LevelIndexEnd)
            {
                if (locationOpen)
                {
                    if (currentLocationStaticData.LocationID < LocationDataBase.Instance.LastLocations().LocationID)
                        locationId++;
                }
            }
            // Half of the profile progress is shown now. ProcessLoadedProfile fills the rest after
            // the location pack loads.
            _loadProfile.UpdateProgress(0.5f);
            // Pack ids are one less than location ids. Location 1 maps to pack 0, which was
            // already loaded, and location 4 maps to pack 3.
            GetMandatoryContent(locationId - 1, ProcessLoadedProfile);
        }

        /// <summary>
        /// Runs as the stored next action after the location pack is available.
        /// </summary>
        private void ProcessLoadedProfile()
        {
            // _loadContent2 exists only on a first launch, so the guard skips both the update and
            // the analytics step otherwise.
            if (_loadContent2 != null)
            {
                _loadContent2.UpdateProgress(1);
                PermanentSingleton<AnalyticsController>.Instance.LogInitalLoading("loadContent2", StepNumber);
            }

            _logger.Log(this, "InitializeManager ProfileLoadedCallback");
            // The settings are kept so LoadNextScene can apply them again before leaving the
            // scene.
            _settings = PermanentSingleton<ProfileController>.Instance.Current.Settings;

            _loadProfile.UpdateProgress(1);

            PermanentSingleton<AudioManager>.Instance.SetSettings(PermanentSingleton<ProfileController>.Instance.Current.Settings);
            // On a first launch the audio mute flag is cleared, whatever the stored settings say.
            if (BubbleBirds5.Settings.GameplaySettings.Common.FirstLaunch)
                PermanentSingleton<AudioManager>.Instance.SetMuteFlag(false);

            // Initialized with no callback. The next step is called directly, so the chain does
            // not wait for push-token setup.
            CalveVel.Notifications.PushTokenController.Initialize(null);
            PushTokenControllerInitCallback();
        }

        /// <summary>
        /// Creates the game controllers first, then branches on user type. Facebook users fetch
        /// user info before the A/B test init. Other users go straight to the A/B test init. Both
        /// paths meet in AbTestInitComplete.
        /// </summary>
        private void PushTokenControllerInitCallback()
        {
            CreateAndInitGameControllers();

            // Only Facebook users reach LoadUserInfoCallback, so only they log the getUserInfo
            // analytics step.
            if (PermanentSingleton<ProfileController>.Instance.Current.User.Type == UserType.Facebook)
                PermanentSingleton<UserCache>.Instance.GetUserInfo(PermanentSingleton<ProfileController>.Instance.Current.User.ID,
                                                                    PermanentSingleton<ProfileController>.Instance.Current.User.Type,
                                                                    LoadUserInfoCallback, false);
            else
            {
                // On this path the user-info node is marked done without any request.
                _getUserInfo.UpdateProgress(1);
                PermanentSingleton<BubbleBirds5.ABTest.ABTestController>.Instance.Initialize(AbTestInitComplete);
            }
        }

        /// <summary>
        /// Shared end of both user-info paths. It moves the chain on to LoadMaterials.
        /// </summary>
        private void AbTestInitComplete()
        {
            _abTestInit.UpdateProgress(1);
            PermanentSingleton<AnalyticsController>.Instance.LogInitalLoading("abTestInit", StepNumber);
            LoadMaterials();
        }

        /// <summary>
        /// A null userInfo is allowed. The profile and analytics are then left as they were, and
        /// the chain still continues to the A/B test init.
        /// </summary>
        private void LoadUserInfoCallback(UserInfo userInfo, object tagObj)
        {
            _getUserInfo.UpdateProgress(1);
            PermanentSingleton<AnalyticsController>.Instance.LogInitalLoading("getUserInfo", StepNumber);
            _logger.Log(this, "InitializeManager LoadUserInfoCallback");

            if (userInfo != null)
            {
                PermanentSingleton<ProfileController>.Instance.Current.User.UpdateInfo(userInfo);
                PermanentSingleton<AnalyticsManager>.Instance.LogUserInfo(userInfo);
            }
            PermanentSingleton<BubbleBirds5.ABTest.ABTestController>.Instance.Initialize(AbTestInitComplete);
        }

        /// <summary>
        /// Ignores both arguments. It only marks the map node done and starts the shop load.
        /// </summary>
        private void LoadLevelsCallback(Model.Level.LevelsContainer levelsContainer, object o)
        {
            _logger.Log(this, "InitializeManager LoadLevelsCallback");
            _loadMap.UpdateProgress(1);
            // The shop, purchases and time steps run one after another, each from the previous
            // step's callback.
            PermanentSingleton<ShopManager>.Instance.LoadShopItems(LoadShopItemsCallback);
        }

        /// <summary>
        /// Обработчик, вызываемый после загрузки параметров магазина
        /// </summary>
        private void LoadShopItemsCallback(ShopItemsContainer shopItemsContainer)
        {
            // The returned container is not used here. The step only advances progress and
            // requests the purchases container.
            _logger.Log(this, "InitializeManager LoadShopItemsCallback");
            _loadShopItems.UpdateProgress(1);
            PermanentSingleton<GamePurchasesManager>.Instance.LoadContainer(LoadGamePurchasesCallback);
        }

        /// <summary>
        /// Обработчик, вызываемый после загрузки данных о амуниции, продаваемой за реальные деньги
        /// </summary>
        private void LoadGamePurchasesCallback(GamePurchasesContainer container)
        {
            // The purchases container is not inspected. The next step asks the TimeManager for the
            // time.
            _logger.Log(this, "InitializeManager LoadGamePurchasesCallback");
            _loadPurchaseContainer.UpdateProgress(1);
            // The profile is loaded only after the time is received, in GetTimeCallback.
            PermanentSingleton<CalveVel.Helpers.Time.TimeManager>.Instance.GetTime(GetTimeCallback);
        }

        /// <summary>
        /// If a "components" key already exists, the first-launch flag is cleared. An update
        /// installed over existing data then follows the menu path. Profile loading comes next, and
        /// booster and power-up loading are started without waiting for them.
        /// </summary>
        private void GetTimeCallback(DateTime dateTime, object tagObj)
        {
            _logger.Log(this, "InitializeManager GetTimeCallback");
            //+++++++++++Штука для возможности обновлении обновы в midgame без сброса компонентов+++++++++++++
            if (ObscuredPrefs.HasKey("components") && BubbleBirds5.Settings.GameplaySettings.Common.FirstLaunch) BubbleBirds5.Settings.GameplaySettings.Common.FirstLaunch = false;
            //++++++++++++++++++++++++++++++++++++++++++
            _getTime.UpdateProgress(1);
            // ProfileLoadedCallback continues the main chain. The booster and power-up loads below
            // pass null callbacks and are not awaited.
            PermanentSingleton<ProfileController>.Instance.LoadMainProfile(ProfileLoadedCallback);

            PermanentSingleton<BoostersController>.Instance.LoadBoosters(null);
            PermanentSingleton<PowerupsController>.Instance.LoadPowerUps(null);

        }

        /// <summary>
        /// Unity calls this with true when the app goes to the background and false when it
        /// returns. Only CheckAppState reads the stored flag.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            _logger.Log(this, "InitializeManager OnApplicationPause");
            _isBackground = pause;
        }

        /// <summary>
        /// Stores the pack id and continuation, then either uses the local pack or downloads it.
        /// Both paths end in MandatoryContentLoaded, so the retry logic works the same for either
        /// source.
        /// </summary>
        private void GetMandatoryContent(int packId, Action nextAction)
        {
            _mandatoryPackId = packId;
            _storedNextAction = nextAction;
            // Shows 20 percent on the mandatory node while the check or download is in progress.
            _mandatoryContent.UpdateProgress(0.2f);
            // When the pack is already present locally, an Ok result with an empty description is
            // built here so the same completion path runs without a download.
            if (PermanentSingleton<ContentController>.Instance.CheckContent(_mandatoryPackId))
                MandatoryContentLoaded(new ContentProcessResult(ProcessResultState.Ok, string.Empty), null);
            else
                PermanentSingleton<ContentController>.Instance.ForseGetContent(_mandatoryPackId, MandatoryContentLoaded);
        }

        /// <summary>
        /// Ok hides the percent display and runs the stored continuation. Any other state shows an
        /// error dialog whose callback, LoadMandatoryPack, requests the same pack again. So a
        /// failure repeats until a load succeeds.
        /// </summary>
        private void MandatoryContentLoaded(IContentProcessResult result, object obj)
        {
            _logger.Log(this, string.Format("InitializeManager PackLoaded {0}", result));
            // The stored action is kept after it runs. The next GetMandatoryContent call replaces
            // it.
            if (result.State == ProcessResultState.Ok)
            {
                PermanentSingleton<LoadingController>.Instance.View.ShowPercentRoot(false);
                if (_storedNextAction != null)
                    _storedNextAction();
            }
            else
            {
                _logger.Log(this, "InitializeManager StartPackLoaded show message");
                // NoSpace shows the unpack error with the result's description and an Ok button.
                if (result.State == ProcessResultState.NoSpace)
                {
                    BubbleBirds5.View.Helpers.MessageBox.Show(string.Format(BubbleBirds5.Settings.GameplaySettings.Messages.MsgUnableUnpackContent, result.Description),
                                                        BubbleBirds5.View.Helpers.MessageBox.ShowType.onTop,
                                                        BubbleBirds5.View.Helpers.MessageBox.MessageBoxIcon.Error,
                                                        BubbleBirds5.View.Helpers.MessageBox.MessageBoxButtons.Ok, LoadMandatoryPack, null, BubbleBirds5.View.Helpers.MessageBox.ErrorPopupType.UnpackError);
                }
                else if (result.State == ProcessResultState.SaveError)
                {
                    // SaveError offers Ok and Cancel, but both buttons lead to the same retry
                    // callback.
                    BubbleBirds5.View.Helpers.MessageBox.Show(string.Format(BubbleBirds5.Settings.GameplaySettings.Messages.MsgUnableSaveFile, result.Description),
                                                        BubbleBirds5.View.Helpers.MessageBox.ShowType.onTop,
                                                        BubbleBirds5.View.Helpers.MessageBox.MessageBoxIcon.Error,
                                                        BubbleBirds5.View.Helpers.MessageBox.MessageBoxButtons.OkCancel, LoadMandatoryPack, null, BubbleBirds5.View.Helpers.MessageBox.ErrorPopupType.FileSaveError);
                }
                else
                {
                    // Every other failure state gets the generic server-unavailable message and
                    // also retries.
                    BubbleBirds5.View.Helpers.MessageBox.Show(BubbleBirds5.Settings.GameplaySettings.Messages.ServerNotAvailable,
                                                        BubbleBirds5.View.Helpers.MessageBox.ShowType.onTop,
                                                        BubbleBirds5.View.Helpers.MessageBox.MessageBoxIcon.Error,
                                                        BubbleBirds5.View.Helpers.MessageBox.MessageBoxButtons.Ok, LoadMandatoryPack, null, BubbleBirds5.View.Helpers.MessageBox.ErrorPopupType.ContentDownloadError);
                }
            }
        }

        /// <summary>
        /// Ignores which button was pressed and the tag. It asks for the pack stored in
        /// _mandatoryPackId again, reporting back to MandatoryContentLoaded.
        /// </summary>
        private void LoadMandatoryPack(BubbleBirds5.View.Helpers.MessageBox.DialogResult arg1, object arg2)
        {
            _logger.Log(this, "InitializeManager LoadStartPack");
            PermanentSingleton<ContentController>.Instance.ForseGetContent(_mandatoryPackId, MandatoryContentLoaded);
        }

        private void LoadMaterials()
        {
            _logger.Log(this, "InitializeManager LoadMaterials");
            // Cross-promo init is started without a callback, and the chain does not wait for it.
            PermanentSingleton<UCPManager>.Instance.CrossPromoInit();
            // Control returns through the event's onComplete, which leads to InitUpdateVersion.
            // The chain continues only if some handler of this global event invokes it.
            GE_Common.RecoveryBundleMaterial report = new GE_Common.RecoveryBundleMaterial();
            report.onComplete = InitUpdateVersion;
            GEvents.Report(report);
        }

        /// <summary>
        /// Runs when material recovery reports completion, so the materials node is filled first.
        /// </summary>
        private void InitUpdateVersion()
        {
            _loadMaterials.UpdateProgress(1);
            // GPGS initialization is not awaited, and its node is marked done right after the call
            // returns.
            InitializeGpgs();
            _initializeGpgs.UpdateProgress(1);
            PermanentSingleton<Controller.Shop.RewardApplyController>.InstantiateSingleton();
            // InitChallenges runs as the UpdateVersion callback, so the version update must finish
            // before challenges start.
            PermanentSingleton<UpdateVersion.Logic.UpdateVersionController>.Instance.UpdateVersion(InitChallenges);
        }

        private void InitChallenges()
        {
            // The update-version node is filled here, in the next step, because this method is the
            // callback of that update.
            _initUpdateVersion.UpdateProgress(1);
            _logger.Log(this, "InitializeManager InitChallenges");
            // Collections and quests are initialized with null callbacks, and the chain does not
            // wait for them.
            PermanentSingleton<Collections.Logic.CollectionsController>.Instance.Initialize(null);
            PermanentSingleton<Quest.Logic.QuestController>.Instance.Initialize(null);
            // A null ChallengesController is only logged. The chain continues to InitCachImage
            // only through InitChallenges on a non-null controller.
            if (PermanentSingleton<Challenges.Logic.ChallengesController>.Instance == null)
                _logger.LogError(this, "Error init challenges");
            if (PermanentSingleton<Challenges.Logic.ChallengesController>.Instance != null) PermanentSingleton<Challenges.Logic.ChallengesController>.Instance.InitChallenges(InitCachImage);
        }

        private void InitCachImage()
        {
            // Reached as the challenges callback. This step and the three that follow only check
            // that their singletons exist, logging an error when one is null, and then continue
            // either way.
            _initChallenges.UpdateProgress(1);

            _logger.Log(this, "InitializeManager InitCachImage");
            if (PermanentSingleton<Controller.Share.ShareController>.Instance == null)
                _logger.LogError(this, "Error init CachImage");
            // Notification, leaderboard and temporary-item setup run synchronously, one after
            // another.
            InitNotification();
        }

        private void InitNotification()
        {
            _logger.Log(this, "InitializeManager InitNotification");
            if (PermanentSingleton<OwnNotification.Logic.OwnNotificationController>.Instance == null)
                _logger.LogError(this, "Error init Notification");
            InitUserLeaderboard();
        }

        private void InitUserLeaderboard()
        {
            _logger.Log(this, "InitializeManager InitUserLeaderboard");
            if (PermanentSingleton<Leaderboard.DataUserLeaderboard>.Instance == null)
                _logger.LogError(this, "InitializeManager Error init leaderboard");
            InitTemporaryGameItem();
        }

        /// <summary>
        /// Creates or initializes the timer, temporary, bonus-location, permanent and energy
        /// controllers, all without callbacks, and then moves on to rewarded ads.
        /// </summary>
        private void InitTemporaryGameItem()
        {
            _logger.Log(this, "InitializeManager InitTemporaryGameItem");
            PermanentSingleton<TimerItems.Logic.TimerItemsController>.InstantiateSingleton();
            //Initialize Shop++++++++++++++++++++
            PermanentSingleton<TemporaryItems.Logic.TemporaryItemsController>.Instance.Initialize(null);
            PermanentSingleton<BonusLocation.Logic.BonusLocationController>.Instance.Initialize(null);
            //Initialize Shop-------------------
            //Initialize permanent items++++++++++++++
            PermanentSingleton<Controller.Permanents.PermanentController>.InstantiateSingleton();
            //Initialize permanent items-----------
            PermanentSingleton<Energy.Logic.EnergyController>.Instance.Initialize(5, Settings.GameplaySettings.Profile.RefillEnergySpan, null);
            // Energy is initialized with the value 5 and the profile's refill span.
            InitAdsReward();
        }

        private void InitAdsReward()
        {
            _logger.Log(this, "InitializeManager InitAdsReward");
            // InitOffers is passed as the rewarded-ads callback, and it is the step that fills the
            // rewarded-ads node.
            RewardAds.Controller.RewardsAdsController.InitRewardsAds(InitOffers);
        }

        /// <summary>
        /// Fills the rewarded-ads node, because this method is the callback of that step, then
        /// starts offers.
        /// </summary>
        private void InitOffers()
        {
            _initRewardsAds.UpdateProgress(1);
            _logger.Log(this, "InitializeManager InitOffers");
            PermanentSingleton<Offers.Logic.OffersController>.Instance.Initialize(OffersInitCallback);
        }

        /// <summary>
        /// Last stage of the chain. On a first launch it loads "Level 1" and goes to the game
        /// through LoadLevelCallback. Otherwise it goes straight to LoadNextScene and the menu.
        /// </summary>
        private void OffersInitCallback()
        {
            _initOffers.UpdateProgress(1);
            // The flag may already have been cleared in GetTimeCallback, which sends an updated
            // install down the menu path.
            if (BubbleBirds5.Settings.GameplaySettings.Common.FirstLaunch)
            {
                PermanentSingleton<LevelController>.Instance.LoadLevel("Level 1",
                                                                    1, LoadLevelCallback, string.Empty, "first play");
            }
            else LoadNextScene();
        }

        ///<summary>
        /// Обработчик события загрузки уровня
        /// если первый запуск игры, стартуем первый уровень
        /// </summary>
        private void LoadLevelCallback(Model.Level.Level level)
        {
            // Prepares navigation for the first game. It records "Level 1" as the last context
            // value, sets the view type, stores the loaded level and pushes the menu scene on the
            // stack before LoadNextScene moves to the game scene.
            PermanentSingleton<NavigationManager>.Instance.AddContextValue("last1", "Level 1");
            PermanentSingleton<SessionController>.Instance.CurrentViewType = Controller.SessionController.ApplicationViewType.MainMenu;
            PermanentSingleton<LevelController>.Instance.CurrentLevel = level;

            PermanentSingleton<NavigationManager>.Instance.AddSceneToStack(string.Format("({0}) {1}", "xHD", "Menu"));

            int goldAmount = BubbleBirds5.Settings.GameplaySettings.Profile.StartGoldCoinsAmount;
            // Energy is read before the decrement below, so the analytics event reports the
            // balance from before the level starts.
            int energyAmount = PermanentSingleton<BubbleBirds5.Energy.Logic.EnergyController>.Instance.AnalyticsEnergy;
            // Starting the first level costs one unit of energy.
            PermanentSingleton<BubbleBirds5.Energy.Logic.EnergyController>.Instance.Energy -= 1;
            Analytics.AnalyticEventLogger.LogCurrencyBalanceEvent
            (
                 EventConsts.CurrencyBalanceEvent.CurrencyType.energy,
                 EventConsts.CurrencyBalanceEvent.BalanceType.expense,
                 EventConsts.CurrencyBalanceEvent.SourceType.level_start,
                 goldAmount,
                 energyAmount
             );
            LoadNextScene();
        }
        #endregion

        /// <summary>
        /// Thin wrapper over the manager resolved in StartInit. It is called synchronously from
        /// InitUpdateVersion.
        /// </summary>
        private void InitializeGpgs()
        {
            _playGameManager.Initialize();
        }

        /// <summary>
        /// Creates the game controller through its factory and initializes it at once.
        /// ProcessLoadedProfile's chain calls this once the profile is set.
        /// </summary>
        private void CreateAndInitGameControllers()
        {
            IGameController controller = GameController.Create();
            controller.Init();
        }

        /// <summary>
        /// Final step of the chain. It configures crash reporting, raises the tween capacity,
        /// applies the audio settings again when this is not a first launch, switches scenes and
        /// hides the loading screen.
        /// </summary>
        private void LoadNextScene()
        {
            // StepNumber is read twice in this method, so the navigation log data gets the number
            // after the analytics step. For example, 10 is logged here and 11 below.
            PermanentSingleton<AnalyticsController>.Instance.LogInitalLoading("LoadNextScene", StepNumber);
            _logger.Log(this, "InitializeManager LoadNextScene");
            ConfigurateCrashLytics();

            // Raises the tween capacity from the 200 and 50 set in Awake to 2000 tweeners and 100
            // sequences for the game scenes.
            DOTween.SetTweensCapacity(2000, 100);

            if (!BubbleBirds5.Settings.GameplaySettings.Common.FirstLaunch)
                PermanentSingleton<AudioManager>.Instance.SetSettings(_settings);


            PermanentSingleton<NavigationManager>.Instance.SetupInitialLoadingLogData(StepNumber, true);
            // The target scene is "(xHD) Game" on a first launch and "(xHD) Menu" otherwise.
            PermanentSingleton<NavigationManager>.Instance.Next(string.Format("({0}) {1}", "xHD", (BubbleBirds5.Settings.GameplaySettings.Common.FirstLaunch) ? "Game" : "Menu"));

            // The loading screen is hidden only after the scene switch has been requested.
            PermanentSingleton<LoadingController>.Instance.Hide("InitializeManager", "LoadNextScene");
        }



        /// <summary>
        /// Attaches server, bundle, ID and user details to crash reports. Any exception, such as a
        /// missing profile or user info, is recorded as a custom exception instead of stopping
        /// LoadNextScene.
        /// </summary>
        private void ConfigurateCrashLytics()
        {
            _logger.Log(this, "InitializeManager ConfigurateCrashLytics");

            try
            {
                Crashlytics.SetKeyValue("UseServer", BuildDataSettings.Get.useTestServer ? "TestServer" : "Live");
                Crashlytics.SetKeyValue("BundleVersion", BuildDataSettings.Get.ActualVersionBundle);
                Crashlytics.SetKeyValue("InfinarioID", UIDUtility.GetDeviceID());
                Crashlytics.SetKeyValue("CrossPromoID", UIDUtility.GetCrossPromoID());
                // Needs a loaded current profile, and the user name also needs its Info. If either
                // is missing, the exception goes to the catch block.
                Crashlytics.SetUserIdentifier(PermanentSingleton<ProfileController>.Instance.Current.User.ID);
                Crashlytics.SetUserName(PermanentSingleton<ProfileController>.Instance.Current.User.Info.Name);
            }
            catch (Exception e)
            {
                // Only the message and stack trace are recorded, and the scene switch in
                // LoadNextScene continues afterward.
                Crashlytics.RecordCustomException("Error config crashLytics", e.Message, e.StackTrace);
            }
        }
    }
}
