/*
 * Runs the periodic bonus location as a permanent singleton. It downloads JSON settings, builds
 * the shared profile and energy controller, and then drives the location's life cycle with two
 * named temporary-item timers: one for the active period and one for the delay before the next
 * period. Initialize shows a loading screen, starts the settings request and subscribes to global
 * events. The loading screen is hidden in OnEndInit, which runs after the energy controller
 * initializes or after a failed load. Level and progress controllers are built on demand by
 * CheckLocationInit. Level completions, timer changes and Facebook connection re-check the timers,
 * and chest progress ends the period at the third chest.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.BonusLocation.Model;
using BubbleBirds5.BonusLocation.Settings;
using BubbleBirds5.Controller;
using BubbleBirds5.Events;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Initializer;
using CalveVel.Helpers.Singleton;
using Boomlagoon.JSON;
using CalveVel.Helpers.Http;
using CalveVel.Helpers.FileSystem;
using BubbleBirds5.Logger;
using CalveVel.Helpers.XSF;
using CalveVel.Controller;
using CalveVel.Profile.Progress;
using BubbleBirds5.TemporaryItems.Logic;
using Assets.Scripts.CardsScreen.Model;
using Melteria.Logger.Logic.LogProvider;

namespace BubbleBirds5.BonusLocation.Logic
{
    public sealed class BonusLocationController : PermanentSingleton<BonusLocationController>, IBonusLocationController
    {
        #region constanc 

        /// <summary>
        /// Keys read from BonusLocationSettings.json; the three time values are given in seconds.
        /// </summary>
        private const string KEY_MIN_LEVEL = "minLevelForAvaliable";
        private const string KEY_DURATION = "duration";
        private const string KEY_DELAY_START = "delayForNextStart";
        private const string KEY_MAX_LIVE = "maxNumberLive";
        private const string KEY_PRICE_LIVE = "priceLifeInCoins";
        private const string KEY_REGENERATION_TIME = "timeRegenerationLife";
        private const string KEY_FLOWER = "flowerType";

        #endregion constanc

        #region private fields

        /// <summary>
        /// Both timers are fetched lazily by id through TimerEndBonus and TimerNextBonus, so use
        /// the properties rather than these fields.
        /// </summary>
        private ITemporaryItem _timerEndBonus;
        private ITemporaryItem _timerNextBonus;
        private IBonusProgressController _progress;
        private IBonusEnergyController _energy;
        private IBonusLocationProfile _data;
        private IBonusLevelController _levelController;

        /// <summary>
        /// Caller's Initialize callback, invoked from OnEndInit whether or not the settings loaded.
        /// </summary>
        private Action _onComplete;
        private CustomLogProvider _logger;

        /// <summary>
        /// Held until the level and progress controllers finish, then invoked once and cleared.
        /// </summary>
        private Action _onCompleteInitLocation;
        private bool _isInitLocation;

        private bool _isAllChestGet;

        /// <summary>
        /// Availability as of Initialize; the presented analytics event is sent the first time a
        /// completed round finds the level requirement met while this is false.
        /// </summary>
        private bool _wasAvailable;
        /// <summary>
        /// Set when all chests are collected, so that the end timer stopping is not also reported
        /// as an unpassed finish.
        /// </summary>
        private bool _wasFinished;

        /// <summary>
        /// The first initializer handles the energy controller at startup; the second builds the
        /// location controllers only when CheckLocationInit asks for them.
        /// </summary>
        private IInitializeManager _initManager = new Initializer.Initializer("FirstInitBonuse");
        private IInitializeManager _initLoadLocationManager = new Initializer.Initializer("LoadBonusLocation");
        private EventsManager<GlobalBonuseLoactionEvent> _eventsManager;
        /// <summary>
        /// Defaults that apply when the settings omit a key or fail to load.
        /// </summary>
        private int _minLevelForAvaliable = 44;

        private TimeSpan _duration = TimeSpan.FromDays(5);
        private TimeSpan _delayForNextStart = TimeSpan.FromDays(7);
        private int _maxNumberLive = 5;
        private int _priceLifeInCoins = 10;
        private TimeSpan _timeRegenerationLife = TimeSpan.FromMinutes(30);
        private List<FlowerType> _flowerTypes = new List<FlowerType>();

        private LocationStaticData _fakeLocationData = new LocationStaticData()
        {
            KeyName = "BonuseLocation",
            LevelIndexStart = 700,
            LevelsOnLocation = 1000,
            LocationID = 3,
            NameOriginal = "BonuseLocation",
            OldLocationName = "BonuseLocation",
            SoundTrack = "BonuseLocation",
            SpriteName = "BonuseLocation"
        };

        #endregion private fields

        #region Encapsulation properties

        public EventsManager<GlobalBonuseLoactionEvent> EventsManager { get { return _eventsManager; } }

        public bool IsAvailable
        {
            get
            {
                // Re-read on every call; false when no level has been played yet, e.g. a minimum
                // of 44 and a last level of 43 gives false.
                ILevelProgress lvlProgress = PermanentSingleton<ProfileController>.Instance.Current.GetProgress().GetLastLevelProgress();

                return lvlProgress != null 
                    && lvlProgress.LevelNumber >= _minLevelForAvaliable;
            }
        }

        /// <summary>
        /// The location counts as active exactly while the end timer runs.
        /// </summary>
        public bool IsActive { get { return TimerEndBonus.IsActive; } }

        public ITemporaryItem TimerEndBonus
        {
            get
            {
                if(_timerEndBonus == null)
                {
                    _timerEndBonus = TemporaryItems.Logic.TemporaryItemsController.Instance.GetItem("BLEnd");
                }
                return _timerEndBonus;
            }
        }

        public IBonusLocationProfile Data { get { return _data; } }

        public IBonusProgressController Progress { get { return _progress; } }

        public IBonusEnergyController Energy { get { return _energy; } }

        public IBonusLevelController LevelProgress { get { return _levelController; } }

        private ITemporaryItem TimerNextBonus
        {
            get
            {
                if (_timerNextBonus == null)
                {
                    _timerNextBonus = TemporaryItemsController.Instance.GetItem("BLNextLocation");
                }
                return _timerNextBonus;
            }
        }

        public int ContentPack
        {
            get { return 2; }
        }

        public int MinLevel
        {
            get { return _minLevelForAvaliable; }
        }

        public LocationStaticData FakeLocationData { get { return _fakeLocationData; } }

        #endregion Encapsulation properties

        /// <summary>
        /// _wasAvailable is taken before the settings arrive, so it is measured against the default
        /// minimum level of 44.
        /// </summary>
        public void Initialize(Action onComplete)
        {
            _logger = LoggerController.Instance.Logger;
            _onComplete = onComplete;
            _wasAvailable = IsAvailable;

            PermanentSingleton<LoadingController>.Instance.Show("BonusLocationController", "Initialize", true);

            _eventsManager = new EventsManager<GlobalBonuseLoactionEvent>();
            // Chest progress arrives on this local events manager, which is later handed to the
            // progress controller.
            _eventsManager.AddListener<UpdateChestProgress>(OnUpdateChestProgress);

            LoadSettings();

            // These handlers can fire before the settings load; the timer checks return early
            // while _data is still null.
            GEvents.AddListener<GE_TemporaryItem.ChangeStateActiveItem>(OnChangeStateTimer);
            GEvents.AddListener<GE_Game.EndRoundGame>(OnCompleteLevel);
            GEvents.AddListener<GE_Common.ConnectToFacebook>(OnConnectFB);
        }

        public override void Dispose()
        {
            _initManager.Destroy();
            GEvents.RemoveListener<GE_TemporaryItem.ChangeStateActiveItem>(OnChangeStateTimer);
            GEvents.RemoveListener<GE_Game.EndRoundGame>(OnCompleteLevel);
            GEvents.RemoveListener<GE_Common.ConnectToFacebook>(OnConnectFB);

            base.Dispose();
        }

        /// <summary>
        /// Needs the settings loaded first, because the controllers it builds take Data. After
        /// completion, later calls invoke onComplete at once.
        /// </summary>
        public void CheckLocationInit(Action onComplete)
        {
            if(!_isInitLocation)
            {
                _onCompleteInitLocation = onComplete;
                BonuseLocationInit();
            }
            else if(onComplete != null)
            {
                onComplete();
            }
        }

        #region Private methods
        //<!--LOAD SETTINGS START
        private void LoadSettings()
        {
            PermanentSingleton<XSFHttpManager>.Instance.GetFileAsString("BonusLocationSettings.json", LoadSettingsCallback, null, FileRequestMode.Normal);
        }

        private void LoadSettingsCallback(HttpResult httpResult)
        {
            bool isParsed = false;
            // Only an OK response is parsed; any exception, including one from
            // OnLoadSettingsComplete since it runs inside ParseSettings, is logged and treated as
            // failure.
            if (httpResult.ResponseState == HttpResult.ResponseStatesEnum.OK)
            {
                try
                {
                    JSONObject settings = JSONObject.Parse(httpResult.ResponseString);
                    ParseSettings(settings);
                    isParsed = true;
                }
                catch (Exception exc)
                {
                    UnityEngine.Debug.LogException(exc);
                }
            }

            if (!isParsed)
            {
                _logger.LogErrorFormat(this, "Error parse settings bonus location!! ResponseState: {0} err: {1}",
                    httpResult.ResponseState, httpResult.ResponseException);

                // On failure OnEndInit still runs, so the loading screen is hidden and the caller
                // continues; _data and _energy stay null.
                OnEndInit();
            }
        }

        private void ParseSettings(JSONObject settings)
        {
            if (settings.ContainsKey(KEY_MIN_LEVEL))
            {
                // GetNumber yields a number that is truncated to int.
                _minLevelForAvaliable = (int)settings.GetNumber(KEY_MIN_LEVEL);
            }
            if (settings.ContainsKey(KEY_DURATION))
            {
                int dur = (int)settings.GetNumber(KEY_DURATION);
                // Seconds from the settings, e.g. 432000 gives 5 days.
                _duration = TimeSpan.FromSeconds(dur);
            }
            if (settings.ContainsKey(KEY_DELAY_START))
            {
                int dur = (int)settings.GetNumber(KEY_DELAY_START);
                _delayForNextStart = TimeSpan.FromSeconds(dur);
            }
            if (settings.ContainsKey(KEY_MAX_LIVE))
            {
                _maxNumberLive = (int)settings.GetNumber(KEY_MAX_LIVE);
            }
            if (settings.ContainsKey(KEY_PRICE_LIVE))
            {
                _priceLifeInCoins = (int)settings.GetNumber(KEY_PRICE_LIVE);
            }
            if (settings.ContainsKey(KEY_REGENERATION_TIME))
            {
                int dur = (int)settings.GetNumber(KEY_REGENERATION_TIME);
                _timeRegenerationLife = TimeSpan.FromSeconds(dur);
            }
            if (settings.ContainsKey(KEY_FLOWER))
            {
                JSONArray flowers = settings.GetArray(KEY_FLOWER);
                foreach (JSONValue item in flowers)
                {
                    // Each name must match a FlowerType member exactly; an unknown name throws,
                    // and the load counts as failed even though earlier keys were already applied.
                    _flowerTypes.Add((FlowerType)Enum.Parse(typeof(FlowerType), item.Str));
                }
            }

            OnLoadSettingsComplete();
        }

        private void OnLoadSettingsComplete()
        {
            // The profile and the energy controller share the same max lives value and profile
            // instance.
            _data = new BonusLocationProfile(_maxNumberLive);
            BonusEnergyController energyController = new BonusEnergyController(_maxNumberLive, _priceLifeInCoins, _timeRegenerationLife, Data);
            _energy = energyController;

            _initManager.AddInitItem(energyController);

            // OnEndInit follows once the energy controller reports completion.
            _initManager.StartInit(OnEndInit);
        }
        //LOAD SETTINGS END-->

        private void BonuseLocationInit()
        {
            //Init the first inits classes, because if set Dependent to the all inits, all another initialize classes wait this controllers.
            BonusLevelController levelController = new BonusLevelController(Data);
            _levelController = levelController;

            BonusProgressController progressController = new BonusProgressController(Data, _levelController, EventsManager);
            _progress = progressController;

            // Progress waits on the level controller because it was constructed with it.
            _initLoadLocationManager.AddDependentInitItem(levelController);
            _initLoadLocationManager.AddDependentInitItem(progressController, levelController);

            _initLoadLocationManager.StartInit(OnEndInitLocation);
        }

        private void OnEndInitLocation()
        {
            // The flag is set before the callback, so a CheckLocationInit call made from inside
            // the callback completes at once.
            _isInitLocation = true;
            if(_onCompleteInitLocation != null)
            {
                _onCompleteInitLocation();
                _onCompleteInitLocation = null;
            }
        }

        private void OnEndInit()
        {
            _logger.LogFormat(this, "OnEndInit bonuse location");

            // Timers are reconciled with the stored profile before the caller's callback runs.
            CheckTimersState();

            if (_onComplete != null)
            {
                _onComplete();
            }
            PermanentSingleton<LoadingController>.Instance.Hide("BonusLocationController", "Initialize");
        }

        private void CheckTimersState()
        {
            if (_data == null)
            {
                return;
            }

            _logger.LogFormat(this, "CheckTimersState IsWasStartedTimer: {0}", _data.IsWasStartedTimer);
            // IsWasStartedTimer marks a period that was started and not yet reset. In that case,
            // look for its end and start the delay; otherwise try to start a new period.
            if (_data.IsWasStartedTimer)
            {
                CheckStartTimerNextLocation();
            }
            else
            {
                CheckStateCurrentTimer();
            }
        }

        private void OnConnectFB(GE_Common.ConnectToFacebook e)
        {
            CheckTimersState();
        }

        private void OnCompleteLevel(GE_Game.EndRoundGame e)
        {
            if(!IsAvailable)
            {
                return;
            }

            if(!_wasAvailable)
            {
                _wasAvailable = IsAvailable;
                SendAnalyticsByAvailability();
            }

            // A round completed with no running period may start one, provided the delay timer is
            // also idle.
            if (!IsActive)
            {
                CheckStateCurrentTimer();
            }
        }

        private void OnChangeStateTimer(GE_TemporaryItem.ChangeStateActiveItem e)
        {
            // When the end timer changes state and both timers are idle, the period is closed and
            // the delay begins. If the period expired without all chests, an unpassed finish is
            // reported.
            if(e.item.Id.Equals(TimerEndBonus.Id)) //End bonus location
            {
                CheckStartTimerNextLocation();
                if (!e.isActive && !_wasFinished)
                {
                    SendAnalyticsByFinish(false);
                }
            }
            else if (e.item.Id.Equals(TimerNextBonus.Id)) //Start bonus location
            {
                // The delay timer changing state may open a new period once it has stopped.
                CheckStateCurrentTimer();
            }
        }

        private void OnUpdateChestProgress(UpdateChestProgress e)
        {
            SendAnalyticsByReward();
            // At the third chest, _wasFinished is set before the end timer is stopped, so the
            // ensuing timer handling does not report an unpassed finish.
            if (Data.NumberCurrentChest >= 3)
            {
                _wasFinished = true;
                SendAnalyticsByFinish(true);
                TimerEndBonus.Stop();
            }
        }

        /// <summary>
        /// Resets the profile for a new cycle: it advances the location index, clears the started
        /// flag and counters, adds a full max-lives amount of energy (5 by default), and clears
        /// progress if it was built.
        /// </summary>
        private void StopBonusLocation()
        {
            _logger.LogFormat(this, "StopBonusLocation");

            _data.IndexBonusLocation += 1;
            _data.IsWasStartedTimer = false;
            _data.NumberCollectItems = 0;
            _data.NumberCurrentChest = 0;
            _data.StartLocationLevelOrder = 0;
            _energy.AddEnergy(_maxNumberLive);

            if (_progress != null)
            {
                _progress.ClearProgress();
            }
        }

        private void CheckStartTimerNextLocation()
        {
            if (!IsAvailable || _data == null)
            {
                return;
            }

            // Both timers idle after a started period means the period ended and no delay is
            // pending yet.
            if (!TimerEndBonus.IsActive && !TimerNextBonus.IsActive) // bonus location finish
            {
                _logger.LogFormat(this, "Start TimerNextBonus: {0}", _delayForNextStart);

                StopBonusLocation();
                TimerNextBonus.AddTimer(_delayForNextStart);
            }
        }

        private void CheckStateCurrentTimer()
        {
            if (!IsAvailable || _data == null)
            {
                return;
            }

            // A new period starts only when none is marked started and neither timer runs. It
            // resets the profile, marks the start and arms the end timer for _duration, 5 days by
            // default.
            if(!_data.IsWasStartedTimer && !TimerEndBonus.IsActive && !TimerNextBonus.IsActive) //bonus location not start
            {
                _logger.LogFormat(this, "Start TimerEndBonus: {0}", _duration);

                StopBonusLocation();
                _data.IsWasStartedTimer = true;
                _wasFinished = false;
                TimerEndBonus.AddTimer(_duration);
            }
        }

        private void SendAnalyticsByAvailability()
        {
            // Analytics use the last location level number, a different progress query from the
            // one IsAvailable reads.
            int lastLevel = PermanentSingleton<ProfileController>.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber;
            PermanentSingleton<global::Controller.AnalyticsController>.Instance.BonusLocationPresented(lastLevel);
        }

        private void SendAnalyticsByReward()
        {
            int lastLevel = PermanentSingleton<ProfileController>.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber;
            PermanentSingleton<global::Controller.AnalyticsController>.Instance.BonusLocationRewardReceived(lastLevel);
        }

        private void SendAnalyticsByFinish(bool isPassed)
        {
            int lastLevel = PermanentSingleton<ProfileController>.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber;
            PermanentSingleton<global::Controller.AnalyticsController>.Instance.BonusLocationFinished(lastLevel, isPassed);
        }
        #endregion Private methods
    }
}
