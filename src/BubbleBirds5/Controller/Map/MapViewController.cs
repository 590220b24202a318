/*
 * Drives the game's map screen: it builds the current location's planet, shows the player's
 * profile on the map menu, and routes map taps into the pre-level loadout, the shop, settings,
 * energy refill, the cards screen or the exit dialog. Init adds a bootstrapper step to the menu
 * loading progress and then splits two ways. On a first launch it goes straight to loading "Level
 * 1". Otherwise it waits for the all-materials-loaded event before InitMap, which steps the
 * bootstrapper progress up to 0.9 and leaves the final 1 to the music-clip callback. Which level
 * counts as current comes from GetLastPlayedLevel, which reads MapController state that this class
 * also writes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Analytics;
using Assets.Scripts.CardsScreen.Controller;
using Assets.Scripts.CardsScreen.DataBase;
using Assets.Scripts.CardsScreen.Model;
using Assets.Scripts.CalveVel.Controller;
using Assets.Scripts.CalveVel.Download;
using BubbleBirds5.Challenges.UI;
using BubbleBirds5.Controller.Map;
using BubbleBirds5.Controller.Settings;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.Energy.Logic;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Leaderboard;
using BubbleBirds5.Model;
using BubbleBirds5.Model.Level;
using BubbleBirds5.Model.Profile;
using BubbleBirds5.ProgressBar.Logic;
using BubbleBirds5.Queue;
using BubbleBirds5.Settings;
using BubbleBirds5.View.Boosts;
using BubbleBirds5.View.Helpers;
using BubbleBirds5.View.Map;
using BubbleBirds5.View.Map.Controls;
using BubbleBirds5.View.Menu;
using Controller;
using I2.Loc;
using JetBrains.Annotations;
using UnityEngine;
using static CalveVel.Analitycs.EventConsts;
using CalveVel.Application;
using CalveVel.Controller;
using CalveVel.Download.Model;
using CalveVel.Helpers.Singleton;
using CalveVel.Profile;
using CalveVel.Profile.Progress;
using CalveVel.Users;
using CalveVel.View;
using CalveVel.View.Popups;
using BubbleBirds5.RewardAds.View;
using ContentController = CalveVel.Download.ContentController;
using Object = UnityEngine.Object;

namespace BubbleBirds5.Controller.Map
{
    public partial class MapViewController : Singleton<MapViewController>
    {
        /// <summary>
        /// Passed as the maximum to the stars label in ApplyProfile, next to the star total of the
        /// location being shown.
        /// </summary>
        private const int STARS_MAX = 60;

        /// <summary>
        /// Loading group for the menu; Init reuses the one registered under the global loading
        /// progress when it exists, so this screen's steps report into the same bar.
        /// </summary>
        private ProgressGroup _menuGroupProgress;
        /// <summary>
        /// Step that this class moves through 0.1–0.9 during startup; it reaches 1 when a level
        /// load starts on first launch or when a music clip has loaded and started playing.
        /// </summary>
        private IProgressItem _bootstrapperProgress;

        [SerializeField] private MapEagleAnimController _mapEagleAnim;
        [SerializeField] private LocationViewManager _curLocationView;
        [SerializeField] private TutorialLightObjectMap _lightObject;

        [SerializeField] private LoadOutView _loadOutView;
        [SerializeField] private MapMenuView _mapMenuView;
        [SerializeField] private MapView _mapView;
        [SerializeField] private ChallengesView _challengesView;
        /// <summary>
        /// Cleared by any popup shown through PopupBase; while false,
        /// MapProgressViewOnAnimationCompleted does nothing.
        /// </summary>
        private bool _allowShowLoadOut = true;

        /// <summary>
        /// Taken from the instantiated location view in InitializeMapPlanet; stays null if the
        /// location has no portal or failed to load.
        /// </summary>
        private PortalView _portalView;

        [SerializeField] private ComingSoonPopup _comingSoonPopup;
        [SerializeField] private ExitFromGameView _exitFromGameView;

        public TutorialLightObjectMap LightObject
        {
            get { return _lightObject; }
        }

        public ProgressGroup MenuProgress
        {
            get { return _menuGroupProgress; }
        }

        public MapEagleAnimController MapEagleAnim
        {
            get { return _mapEagleAnim; }
        }

        public LocationViewManager CurrentLocationView
        {
            get { return _curLocationView; }
        }

        /// <summary>
        /// True from FirstLuanch until InitializeMapPlanet; while set, GetLastPlayedLevel ignores
        /// MapController and uses the profile's last level.
        /// </summary>
        private bool _isFirstLaunch;
        /// <summary>
        /// Resources path of a location prefab; location ID 3 gives "Locations/Location_3".
        /// </summary>
        private const string LOCATION_PATH_FORMAT = "Locations/Location_{0}";

        /// <summary>
        /// The setter detaches handlers from the old view before attaching them to the new one;
        /// both helpers skip a null view, so assigning null only detaches.
        /// </summary>
        public LoadOutView LoadOutView
        {
            get { return _loadOutView; }
            set
            {
                RemoveLoadOutViewHandlers();
                _loadOutView = value;
                SetLoadOutViewHandlers();
            }
        }

        /// <summary>
        /// Same detach, assign, attach order as LoadOutView, so a menu never keeps handlers twice.
        /// </summary>
        public MapMenuView MapMenuView
        {
            get { return _mapMenuView; }
            private set
            {
                RemoveMenuHandlers();
                _mapMenuView = value;
                SetMenuHandlers();
            }
        }

        /// <summary>
        /// Rewires the progress-animation handler and the static popup handler onto the new map
        /// view.
        /// </summary>
        public MapView MapView
        {
            get { return _mapView; }
            set
            {
                RemoveMapHandlers();
                _mapView = value;
                SetMapHandlers();
            }
        }

        public ChallengesView ChallengesView
        {
            get { return _challengesView; }
            set { _challengesView = value; }
        }

        public PortalView Portal
        {
            get { return _portalView; }
        }

        /// <summary>
        /// Computed on each read from GetLastPlayedLevel, so it follows whatever MapController and
        /// the profile hold at that moment.
        /// </summary>
        public LocationStaticData CurrentLocation
        {
            get
            {
                int levelNumber = GetLastPlayedLevel();
                var locationStaticData = LocationDataBase.Instance.GetLocationStaticDataByLevel(levelNumber);

                return locationStaticData;
            }
        }

        public override void Init()
        {
            base.Init();

            // Null when no loading progress is registered; a fresh group of type initMenu is then
            // made here.
            ProgressGroup progress = GetCurrentProgress();
            _menuGroupProgress = progress ?? new ProgressGroup(ProgressType.initMenu, 1);

            _bootstrapperProgress = new SimpleProgress(ProgressType.bootstraperscene);
            // Added to the group but not advanced anywhere in this class.
            SimpleProgress loadMaterialProgress = new SimpleProgress(ProgressType.loadMaterials);

            _menuGroupProgress.AddProgress(_bootstrapperProgress);
            _menuGroupProgress.AddProgress(loadMaterialProgress);

            // Must run before any exit dialog quit click, and is undone in Dispose.
            Subscribe();

            SetMapHandlers();

            // The settings flag picks the path: first launch skips the map and starts level 1, and
            // other launches wait for materials before building the map.
            if (GameplaySettings.Common.FirstLaunch)
            {
                FirstLuanch();
            }
            else
            {
                OthersLaunch();
            }
        }

        public override void Dispose()
        {
            // Handlers are removed before base.Dispose so no view keeps calling into a disposed
            // controller; the static popup event is released here only when MapView is set.
            RemoveMapHandlers();
            RemoveMenuHandlers();
            RemoveLoadOutViewHandlers();
            Unsubscribe();
            base.Dispose();
        }

        public void PlayAnimEndLocation(Action onComplete)
        {
            StartCoroutine(StartAnimEndLocationCoroutine(onComplete));
        }

        /// <summary>
        /// Finds the initMenu group inside the registered LoadingProgress; the casts assume the
        /// registered items have those types.
        /// </summary>
        private ProgressGroup GetCurrentProgress()
        {
            ProgressGroup retValue = null;
            LoadingProgress loadingProgress =
                (LoadingProgress) ProgressBarController.Instance.GetProgressItem(ProgressType.LoadingProgress);
            if (loadingProgress != null)
            {
                retValue = (ProgressGroup) loadingProgress.GetProgressItem(ProgressType.initMenu);
            }

            return retValue;
        }

        private void FirstPlayButtonClick()
        {
            // Fades the current music, shows the loading screen, then asks for "Level 1" as level
            // number 1 with LoadLevelCallback, which moves to the game scene on success.
            AudioManager.Instance.SourceFade(false, true);
            LoadingController.Instance.Show("MapViewController", "FirstPlayButtonClick");
            LevelController.Instance.LoadLevel("Level 1", 1, LoadLevelCallback, string.Empty, "first play");
            // Marks bootstrapping complete as soon as the load request is made, without waiting
            // for the callback.
            _bootstrapperProgress.UpdateProgress(1.0f);
        }

        private void FirstLuanch()
        {
            // Records "Level 1" under the "last1" navigation key before the first-launch coroutine
            // starts the load.
            NavigationManager.Instance.AddContextValue("last1", "Level 1");
            LoadingController.Instance.Show("MapViewController", "FirstLuanch");
            _isFirstLaunch = true;
            StartCoroutine(WaitingFirstInit());
        }

        private void OthersLaunch()
        {
            _isFirstLaunch = false;
            LoadingController.Instance.Show("MapViewController", "InitMap");
            // Map building waits for this event; OnLoadAllMaterial removes the listener again, so
            // InitMap runs once per launch.
            GEvents.AddListener<GE_Common.OnLoadAllMaterial>(OnLoadAllMaterial);
        }

        private void OnEnable()
        {
            // Profile swaps, profile property changes and key presses are listened to only while
            // the component is enabled; OnDisable removes each of them.
            ProfileController.Instance.ProfileChanged += InstanceOnProfileChanged;
            ProfileController.Instance.Current.AddPropertyChangeAction(CurrentOnPropertyChanged);
            UIEventManager.Instance.AddAction(UIEventManager.ActionId.KeyUp, InstanceOnKeyUp);

            // Shows the banner the first time; after that it only re-fires the ad controller's
            // show callback.
            if (!ADController.Instance.BannerShowed)
            {
                ADController.Instance.ShowBanner(true);
            }
            else
            {
                ADController.Instance.TriggerShowCallback();
            }
        }

        private void OnDisable()
        {
            // The Exist checks let this run while singletons are already torn down, for example
            // when the scene unloads.
            if (ProfileController.Exist && ProfileController.Instance.Current != null)
            {
                if (ProfileController.Instance.Current != null)
                {
                    ProfileController.Instance.Current.RemovePropertyChangeAction(CurrentOnPropertyChanged);
                }
            }

            if (ProfileController.Exist)
            {
                ProfileController.Instance.ProfileChanged -= InstanceOnProfileChanged;
            }

            if (UIEventManager.Exist)
            {
                UIEventManager.Instance.RemoveAction(UIEventManager.ActionId.KeyUp, InstanceOnKeyUp);
            }

            if (ShowQueueController.Exist)
            {
                // Marks the "keyUnlockPayGate" queue item as done when the map goes away, so the
                // queue can move on.
                ShowQueueController.Instance.CompletedItem("keyUnlockPayGate");
            }
        }

        private void OnLoadAllMaterial(GE_Common.OnLoadAllMaterial data)
        {
            GEvents.RemoveListener<GE_Common.OnLoadAllMaterial>(OnLoadAllMaterial);
            InitMap();
        }

        /// <summary>
        /// Clip names picked at random by the debug M key in Update; normal startup uses the
        /// location's SoundTrack instead.
        /// </summary>
        private string[] _audioThemes = new string[]
        {
            "ST_location_1",
            "ST_location_2",
            "ST_location_3",
            "ST_map_1",
            "ST_map_2",
        };

        /// <summary>
        /// Music follows the location of GetLastPlayedLevel; PlayTheme runs when AudioLoader
        /// delivers the clip.
        /// </summary>
        private void InitMusic()
        {
            int lastPlayedLevel = GetLastPlayedLevel();
            var locationStaticData = LocationDataBase.Instance.GetLocationStaticDataByLevel(lastPlayedLevel);
            string pathTheme = locationStaticData.SoundTrack;
            Singleton<AudioLoader>.Instance.GetClip(pathTheme, PlayTheme, false);
        }

        /// <summary>
        /// Also the point where startup progress reaches 1, so the bar finishes only once a clip is
        /// playing; ChangeTheme passes through here too.
        /// </summary>
        private void PlayTheme(AudioClip clip)
        {
            AudioManager.Instance.PlayMusic(clip);
            _bootstrapperProgress.UpdateProgress(1);
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.M))
            {
                ChangeTheme();
            }
        }

        /// <summary>
        /// Random.Range with int bounds excludes the maximum, so the index is 0–4 for the five
        /// names.
        /// </summary>
        private void ChangeTheme()
        {
            int index = UnityEngine.Random.Range(0, _audioThemes.Length);
            string nameTheme = _audioThemes[index];

            Debug.LogFormat("[MapViewController] ChangeTheme: {0}", nameTheme);

            Singleton<AudioLoader>.Instance.GetClip(nameTheme, PlayTheme, false);
        }

        /// <summary>
        /// One frame passes before the view type is set to Map and one after, before progress is
        /// reported.
        /// </summary>
        private IEnumerator WaitingFirstInit()
        {
            yield return new WaitForEndOfFrame();
            SessionController.Instance.CurrentViewType = SessionController.ApplicationViewType.Map;
            yield return new WaitForEndOfFrame();

            _bootstrapperProgress.UpdateProgress(0.1f);

            // The flag is read again after the frame waits; if it is no longer set by then, the
            // loading screen is only hidden and no level is loaded.
            if (GameplaySettings.Common.FirstLaunch)
            {
                _bootstrapperProgress.UpdateProgress(0.7f);
                FirstPlayButtonClick();
                LoadingController.Instance.Hide("MapViewController", "WaitingFirstInit(FirstLaunch)");

            }
            else
            {
                LoadingController.Instance.Hide("MapViewController", "WaitingFirstInit");
            }
        }

        private void InitMap()
        {
            // Order matters: the planet must exist before menu handlers, levels and the profile
            // are applied, since ApplyProfile and MapView read the location view and level
            // controls it sets up.
            _bootstrapperProgress.UpdateProgress(0.2f);

            InitializeMapPlanet();
            _bootstrapperProgress.UpdateProgress(0.4f);

            SetMenuHandlers();
            SetLoadOutViewHandlers();
            ApplyMap();
            ApplyLevels(LevelController.Instance.Container);
            _bootstrapperProgress.UpdateProgress(0.8f);

            ApplyProfile(ProfileController.Instance.Current);

            // "retry" marks a return to the map meant to reopen the loadout; the stored value must
            // be a bool for this cast, and a missing key counts as false.
            bool retry = (bool) (NavigationManager.Instance.GetContextValue("retry") ?? false);

            if (retry)
            {
                // Cleared first so the loadout reopens only once per retry.
                NavigationManager.Instance.Context.Remove("retry");

                if ((LoadOutView) != null)
                {
                    // Reopens the loadout for the level the LevelController holds as current,
                    // looked up by its ID in the map's levels container.
                    ShowLoadOutView(
                        MapView.LevelsContainer.GetLevel(LevelController.Instance.CurrentLevel.ID).Value);
                }
            }

            _bootstrapperProgress.UpdateProgress(0.9f);

            InitMusic();
            LoadingController.Instance.Hide("MapViewController", "InitMap");
        }

        /// <summary>
        /// Back key priority: an open message box or reward-ad window swallows it, an open window
        /// steps back to the previous one, and only with nothing open and no show-queue waiting is
        /// the exit dialog shown.
        /// </summary>
        private void BackButtonClicked()
        {
            if (MessageBox.Instance.IsShow) return;

            var rewardAdsWindow = UIController.Instance.Get<AdsRewardWindow>();
            if (rewardAdsWindow != null && rewardAdsWindow.IsShow) return;

            if (WindowController.Exist && WindowController.Instance.GetCurrentWindow() != null && WindowController.Instance.GetCurrentWindow().IsShow)
            {
                WindowController.Instance.ShowPrevious();
            }
            else
            {
                if (ShowQueueController.Instance.IsExistQueue) return;

                UIController.Instance.Get<ExitFromGameView>().Show();
            }
        }

        private void InstanceOnKeyUp(KeyCode keyCode)
        {
            // Escape is the device back key.
            if (keyCode == KeyCode.Escape)
            {
                BackButtonClicked();
            }
        }

        /// <summary>
        /// Runs when the active profile is swapped, for example after a Facebook connect: it stores
        /// the last map element reached, refreshes the map, asks again for the leaderboard the
        /// player last viewed and scrolls to the current control point.
        /// </summary>
        private void InstanceOnProfileChanged(Profile profile)
        {
            NavigationManager.Instance.AddContextValue("LevelProgressID", profile.GetMapProgress().Last.MapElementID);
            string idLevel = null;

            // The leaderboard level is read before ApplyProfile; with no earlier leaderboard the
            // request is reported with a null level id.
            if (DataUserLeaderboard.Instance.LastLeaderBoard != null)
            {
                idLevel = DataUserLeaderboard.Instance.LastLeaderBoard.idLevel;
            }

            ApplyProfile(profile);

            var getLeaderboard = new GE_Leaderboard.GetLeaderboard();
            getLeaderboard.idLevel = idLevel;
            GEvents.Report(getLeaderboard);

            MapView.MapProgressView.MoveToCurrentControlPoint(true);
        }

        /// <summary>
        /// Pushes a profile into all map widgets; called from InitMap and on profile swaps, and
        /// needs MapMenuView, MapView and LoadOutView to be assigned.
        /// </summary>
        private void ApplyProfile(Profile profile)
        {
            MapMenuView.MapTopView.Currency = profile.Currency.GetCurrency("goldCoins").Value;
            MapView.GameProgress = ProfileController.Instance.Current.GetProgress();
            MapView.MapProgressView.Progress = profile.GetMapProgress();

            int numberLevel = GetLastPlayedLevel();
            LocationStaticData stData = LocationDataBase.Instance.GetLocationStaticDataByLevel(numberLevel);
            ILocationModel model = LocationFactory.CreateLocationModel(stData);
            // Stars are counted for the location of the last played level only, not over the whole
            // game.
            int countStarNow = model.TotalStarsOnLocation;
            MapMenuView.MapTopView.UpdateStarsLabel(countStarNow, STARS_MAX);

            MapView.CurrentUser = ProfileController.Instance.Current.User;

            ProgressOnChange(null);

            // Non-Facebook users have their message badge reset to 0; the Facebook branch leaves
            // the count as it was.
            if (profile.User.Type == UserType.Facebook)
            {

            }
            else
            {
                MapMenuView.MessageCount = 0;
            }

            // An open loadout gets the new profile's progress for its level, so stars and scores
            // shown there match the swapped profile.
            if (LoadOutView.Showed)
            {
                ILevelProgress levelProgress = profile.GetProgress().GetLevelProgress(LoadOutView.Level.LevelID);
                LoadOutView.LevelProgress = levelProgress;
            }
        }

        private void ApplyLevels(LevelsContainer levelsContainer)
        {
            MapView.LevelsContainer = levelsContainer;
        }

        private void ApplyMap()
        {
            MapView.MapProgressView.User = ProfileController.Instance.Current.User;
        }

        /// <summary>
        /// Forwards one level's new progress to that level's map control; nothing happens for null
        /// progress or a level with no control on the map.
        /// </summary>
        private void ProgressOnChange(ILevelProgress levelProgress)
        {
            if (levelProgress != null)
            {
                LevelControl control = MapView.GetLevelControl(levelProgress.LevelID);

                if (control != null)
                {
                    control.LevelProgress = levelProgress;
                }
            }
        }

        private void CurrentOnPropertyChanged(IProfileComponent component, string propertyName, object value)
        {
            // Unity reports a destroyed object as equal to null, so a callback arriving after
            // destruction is logged and dropped.
            if (gameObject == null)
            {
                Debug.LogError("map view object already destroy");
                return;
            }

            if (component is GameCurrencyComponent && propertyName == "goldCoins")
            {
                // The value is cast to float, so the currency component must send the gold balance
                // as a boxed float.
                MapMenuView.MapTopView.Currency = (float) value;
            }

            if (component is LevelsProgressComponent)
            {
                ProgressOnChange(value as ILevelProgress);
            }

            if (component is RequestsComponent)
            {
                // The badge counts pending requests plus invite responses; either component
                // changing recomputes the same sum.
                MapMenuView.MessageCount = ProfileController.Instance.Current.Requests.RequestsCount + ProfileController.Instance.Current.InviteResponse.ResponsesCount;
            }

            if (component is InviteResponseComponent)
            {
                MapMenuView.MessageCount = ProfileController.Instance.Current.Requests.RequestsCount + ProfileController.Instance.Current.InviteResponse.ResponsesCount;
            }
        }

        private void SetMenuHandlers()
        {
            if (MapMenuView != null)
            {
                MapMenuView.NewsButtonClicked += MapMenuViewOnNewsButtonClicked;
                MapMenuView.SettingsButtonClicked += MapMenuViewOnSettingsButtonClicked;
                MapMenuView.MapTopView.AddCurrencyButtonClicked += MapTopViewOnAddCurrencyButtonClicked;
                MapMenuView.MapTopView.AddEnergyButtonClicked += MapTopViewOnAddEnergyButtonClicked;
                MapMenuView.SpaceButtonClicked += MapViewSpaceButtonClicked;
                MapMenuView.PortalButtonClicked += MapViewPortalButtonClicked;
            }
        }

        /// <summary>
        /// Loads and instantiates the prefab of the location holding GetLastPlayedLevel, then wires
        /// its level clicks, portal button, eagle animation and the level and location controllers
        /// to it.
        /// </summary>
        private void InitializeMapPlanet()
        {
            int lastPlayedLevel = GetLastPlayedLevel();
            var locationStaticData = LocationDataBase.Instance.GetLocationStaticDataByLevel(lastPlayedLevel);
            string path = string.Format(LOCATION_PATH_FORMAT, locationStaticData.LocationID);
            Object curLocationResource = Resources.Load(path);

            // If the prefab is missing or not a GameObject, only an error is logged and
            // _curLocationView keeps its earlier value, which may be the serialized one or null.
            if (curLocationResource != null)
            {
                GameObject locationObj = Instantiate(curLocationResource) as GameObject;
                if (locationObj != null)
                {
                    _curLocationView = locationObj.GetComponent<LocationViewManager>();
                }
                else
                {
                    Debug.LogErrorFormat("Don`t inst map planet: {0}", path);
                }
            }
            else
            {
                Debug.LogErrorFormat("Don`t exist obj by path: {0}", path);
            }

            _portalView = _curLocationView != null ? _curLocationView.PortalView : null;

            if (_curLocationView != null)
            {
                _curLocationView.Init(MapViewOnLevelControlClicked);
            }

            if (_portalView != null)
            {
                MapMenuView.SetButtonPortal(_portalView.PortalButton);
            }

            MapView.SetPlanet(_curLocationView);
            _mapEagleAnim.Initialize(locationStaticData, ProfileController.Instance.Current, _curLocationView);
            // From here on GetLastPlayedLevel no longer forces the profile's last level.
            _isFirstLaunch = false;
            // Clears any level number set earlier, so later GetLastPlayedLevel calls fall back to
            // MapController.LevelIndexEnd or the profile's last level.
            MapController.Instance.SetCurrentLevelNumber(-1);
            LevelController.Instance.SetCurrentLocationID(locationStaticData.LocationID);
        }


        /// <summary>
        /// Chooses the level whose location the map shows: MapController.LevelIndexEnd when above
        /// 0, else its CurrentLevelNumber when above 0, else the profile's last played level
        /// number.
        /// </summary>
        private int GetLastPlayedLevel()
        {
            int numberLevel = 1;
            var lastLevelProgress = ProfileController.Instance.Current.GetProgress().GetLastLevelProgress();
            int lastLevelNumber = lastLevelProgress.LevelNumber;
            int levelIndexEnd = MapController.Instance.LevelIndexEnd;
            int currentLevelEnd = MapController.Instance.CurrentLevelNumber;

            numberLevel = levelIndexEnd <= 0 ? (currentLevelEnd <= 0 ? lastLevelNumber : currentLevelEnd) : levelIndexEnd;

            // During first launch the profile's last level wins over both MapController values.
            if(_isFirstLaunch)
            {
                numberLevel = lastLevelNumber;
            }
            
            // Capped at the last level of the final location; with LevelIndexEnd 0, current level
            // -1 and last progress at 37, the result is 37, or 30 if the final location ends at
            // level 30.
            int levelWinGame = LocationDataBase.Instance.LastLocations().LevelIndexEnd;
            if (numberLevel > levelWinGame)
            {
                numberLevel = levelWinGame;
            }

            return numberLevel;
        }

        private void MapMenuViewOnSettingsButtonClicked()
        {
            Singleton<SettingsController>.Instance.Show(ProfileController.Instance.Current.Settings, ProfileController.Instance.Current.User);
        }

        private void MapMenuViewOnNewsButtonClicked()
        {
            Singleton<MessagesViewController>.Instance.Show();
        }

        private void MapTopViewOnAddEnergyButtonClicked()
        {
            Singleton<RefillEnergyController>.Instance.RefillEnergy("Map");
        }

        private void MapTopViewOnAddCurrencyButtonClicked()
        {
            Singleton<ShopViewController>.Instance.Show("Map");
        }

        private void RemoveMenuHandlers()
        {
            if (MapMenuView != null)
            {
                MapMenuView.NewsButtonClicked -= MapMenuViewOnNewsButtonClicked;
                MapMenuView.SettingsButtonClicked -= MapMenuViewOnSettingsButtonClicked;
                MapMenuView.MapTopView.AddCurrencyButtonClicked -= MapTopViewOnAddCurrencyButtonClicked;
                MapMenuView.MapTopView.AddEnergyButtonClicked -= MapTopViewOnAddEnergyButtonClicked;
                MapMenuView.SpaceButtonClicked -= MapViewSpaceButtonClicked;
                MapMenuView.PortalButtonClicked -= MapViewPortalButtonClicked;
            }
        }

        private void Subscribe()
        {
            _exitFromGameView.OnQuitButtonClickEvent += CloseGame;
        }

        private void Unsubscribe()
        {
            _exitFromGameView.OnQuitButtonClickEvent -= CloseGame;
        }

        private void CloseGame()
        {
            NavigationManager.Instance.CloseGame();
        }

        /// <summary>
        /// PopupBase.ShowPopup is static, so this subscription outlives the view unless
        /// RemoveMapHandlers runs; it is added and removed only when MapView is set.
        /// </summary>
        private void SetMapHandlers()
        {
            if (MapView != null)
            {
                MapView.MapProgressView.AnimationCompleted += MapProgressViewOnAnimationCompleted; ;
                PopupBase.ShowPopup += PopupBaseOnShowPopup;
            }
        }

        private void PopupBaseOnShowPopup(IPopup popup)
        {
            _allowShowLoadOut = false;
        }

        /// <summary>
        /// Acts only with the menu shown and no popup seen yet, and only when navigation context
        /// holds "EndGame" or "EndLocation".
        /// </summary>
        private void MapProgressViewOnAnimationCompleted()
        {
            if (MapMenuView.Showed && _allowShowLoadOut)
            {
                bool endGame = NavigationManager.Instance.Context.Contains("EndGame");
                bool endLocation = NavigationManager.Instance.Context.Contains("EndLocation");

                if (!endLocation && !endGame)
                {
                    return;
                }

                // EndGame shows the coming-soon popup and clears its flag; with EndLocation also
                // set, that flag is cleared too but no next location is loaded.
                if (endGame)
                {
                    _comingSoonPopup.Show();
                    NavigationManager.Instance.Context.Remove("EndGame");
                }

                if (!endLocation)
                {
                    return;
                }
                NavigationManager.Instance.Context.Remove("EndLocation");

                // EndLocation alone removes its flag and starts loading the next location's
                // content.
                if (!endGame)
                {
                    LoadNextLocation();
                }
            }
        }

        /// <summary>
        /// The menu's animated hide is asked first (the menu has no hide animation, so it stays
        /// shown), then the pre-level screen is shown and the map element is stored as the
        /// "current" context value.
        /// </summary>
        private void MapViewOnLevelControlClicked(LevelControl levelControl)
        {
            MapMenuView.Hide(true, null, levelControl);
            // A level with no progress entry gets one created with zeros, so the loadout and later
            // lookups find a record for it.
            ILevelProgress progress = ProfileController.Instance.Current.GetProgress().GetLevelProgress(levelControl.ID);

            if (progress == null)
            {
                ProfileController.Instance.Current.GetProgress().AddLevelProgress(CalveVel.Profile.Progress.LevelProgress.Create(levelControl.ID, 0, 0));
            }

            ShowLoadOutView(levelControl.Level);
            NavigationManager.Instance.AddContextValue("current", levelControl.MapElement);
        }

        private void RemoveMapHandlers()
        {
            if (MapView != null)
            {
                MapView.MapProgressView.AnimationCompleted -= MapProgressViewOnAnimationCompleted;
                PopupBase.ShowPopup -= PopupBaseOnShowPopup;
            }
        }

        private void LoadNextLocation()
        {
            int lastPlayedLevel = GetLastPlayedLevel();
            LocationStaticData nextLocationStaticData;
            // The content check runs only when a location follows the last played level; failures
            // are logged and the map stays as it is.
            bool isHas = LocationDataBase.Instance.TryGetNextLocacationData(lastPlayedLevel, out nextLocationStaticData);

            if (isHas)
            {
                try
                {
                    LocationManager.CheckContent(nextLocationStaticData.LocationID - 1, true);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>
        /// Fills the loadout with the level, its boosts and the player's stored progress, shows it,
        /// then asks for that level's leaderboard; nothing happens when no loadout view is set.
        /// </summary>
        private void ShowLoadOutView(LevelFileData fileData, bool resetBoosts = true)
        {
            if (LoadOutView != null)
            {
                LoadOutView.Level = fileData;
                LoadOutView.BoostsView.Enabled = true;
                // With resetBoosts true (the default) the boost selection is passed to SetBoosts
                // for a reset.
                LoadOutView.BoostsView.SetBoosts(fileData, ProfileController.Instance.Current.Boosts, resetBoosts);

                LoadOutView.Show();

                // Fetched after Show; the lookup may return null for a level never played.
                ILevelProgress levelProgress = ProfileController.Instance.Current.GetProgress().GetLevelProgress(fileData.LevelID);

                LoadOutView.LevelProgress = levelProgress;
                var getLeaderboard = new GE_Leaderboard.GetLeaderboard();
                getLeaderboard.idLevel = LoadOutView.Level.LevelID;
                GEvents.Report(getLeaderboard);
            }
        }

        private void SetLoadOutViewHandlers()
        {
            if (LoadOutView != null)
            {
                LoadOutView.PlayButtonClicked += LoadOutViewOnPlayButtonClicked;
                LoadOutView.ConnectFBButtonClicked += LoadOutViewOnConnectFBButtonClicked;
                LoadOutView.BoostsView.ItemClicked += BoostsViewOnItemClicked;
            }
        }

        /// <summary>
        /// Toggles selection; the play handler reads the selected items to build the "boosts"
        /// context list.
        /// </summary>
        private void BoostsViewOnItemClicked(BoostViewItem item)
        {
            item.Selected = !item.Selected;
        }

        private void LoadOutViewOnConnectFBButtonClicked()
        {
            ProfileController.Instance.ConnectFB(ConnectFBCallback, "Map.LoadoutPopup");
        }

        /// <summary>
        /// A null profile, as when the connect fails, leaves the map's user unchanged.
        /// </summary>
        private void ConnectFBCallback(Profile profile)
        {
            if (profile != null)
            {
                MapView.MapProgressView.User = profile.User;
            }
        }

        /// <summary>
        /// Energy is only checked here; it is spent in LoadLevelCallback once the level has loaded,
        /// so a failed load costs none.
        /// </summary>
        private void LoadOutViewOnPlayButtonClicked()
        {
            if (EnergyController.Instance.Energy > 0)
            {
                int levelNumber = LoadOutView.Level.GetLevelNumber();
                LoadingController.Instance.Show("MapViewController", "LoadOutViewOnPlayButtonClicked");
                // Stored so the map reopens on this level's location via GetLastPlayedLevel when
                // the player returns.
                MapController.Instance.SetCurrentLevelNumber(levelNumber);
                NavigationManager.Instance.AddContextValue("boosts", LoadOutView.BoostsView.SelectedItems.ConvertAll(x => x.Boost));
                LevelController.Instance.LoadLevel(LoadOutView.Level.LevelID, levelNumber, LoadLevelCallback, string.Empty, "map");
            }
            else
            {
                Singleton<RefillEnergyController>.Instance.RefillEnergy("Map.LoadOutPopup");
            }
        }

        /// <summary>
        /// Shared by the first-launch load and the play button; a null level skips energy spending
        /// and scene change, but the loading screen is hidden either way.
        /// </summary>
        private void LoadLevelCallback(Level level)
        {
            if (level != null)
            {
                LevelController.Instance.CurrentLevel = level;
                // Balances are read before the decrement so the analytics event receives the
                // values from before spending.
                float previousBalance = ProfileController.Instance.Current.Currency.GetCurrency("goldCoins").Value;
                int previousEnergyBalance = EnergyController.Instance.AnalyticsEnergy;
                --EnergyController.Instance.Energy;
                AnalyticEventLogger.LogCurrencyBalanceEvent(CurrencyBalanceEvent.CurrencyType.energy, CurrencyBalanceEvent.BalanceType.expense, CurrencyBalanceEvent.SourceType.level_start, (int)previousBalance, previousEnergyBalance);
                NavigationManager.Instance.Next(ApplicationInfo.GetSceneName(TypeScenes.game));
            }

            LoadingController.Instance.Hide("MapViewController", "LoadLevelCallback");
        }

        /// <summary>
        /// Opens the cards screen when content pack 1 is present, otherwise downloads it and
        /// continues in ContentLoaded.
        /// </summary>
        private void MapViewSpaceButtonClicked()
        {
            if (ContentController.Instance.CheckContent(1))
            {
                OpenCardsScreen();
            }
            else
            {
                ContentController.Instance.ForseGetContent(1, ContentLoaded);
            }
        }

        /// <summary>
        /// Ok opens the cards screen; no space and save failures show the error description; any
        /// other state shows the loading screen and a localized download error.
        /// </summary>
        private void ContentLoaded(IContentProcessResult contentProcessResult, object obj)
        {
            if (contentProcessResult.State == ProcessResultState.Ok)
            {
                OpenCardsScreen();
            }
            else if (contentProcessResult.State == ProcessResultState.NoSpace)
            {
                MessageBox.Show(
                    string.Format(string.Format(GameplaySettings.Messages.MsgUnableUnpackContent,
                        contentProcessResult.Description), contentProcessResult.Description),
                    MessageBox.ShowType.onTop,
                    MessageBox.MessageBoxIcon.Error, MessageBox.MessageBoxButtons.OkCancel,
                    MsgDialogComplete, null, MessageBox.ErrorPopupType.UnpackError);
            }
            else if (contentProcessResult.State == ProcessResultState.SaveError)
            {
                MessageBox.Show(
                    string.Format(GameplaySettings.Messages.MsgUnableSaveFile,
                        contentProcessResult.Description), MessageBox.ShowType.onTop, MessageBox.MessageBoxIcon.Error,
                    MessageBox.MessageBoxButtons.OkCancel,
                    MsgDialogComplete, null, MessageBox.ErrorPopupType.FileSaveError);
            }
            else
            {
                LoadingController.Instance.Show("MapViewController", "MsgUnableDownloadContent");
                MessageBox.Show(
                    ScriptLocalization.Get(GameplaySettings.Messages.MsgUnableDownloadContent),
                    MessageBox.ShowType.onTop, MessageBox.MessageBoxIcon.Error,
                    MessageBox.MessageBoxButtons.OkCancel,
                    MsgDialogComplete, null, MessageBox.ErrorPopupType.ContentDownloadError);
            }
        }

        /// <summary>
        /// OK retries the whole check and download, so the player can loop until success or cancel;
        /// the hide uses the same tag as the Show in ContentLoaded's last branch.
        /// </summary>
        private void MsgDialogComplete(MessageBox.DialogResult dialogResult, object arg)
        {
            if (dialogResult == MessageBox.DialogResult.Ok)
            {
                MapViewSpaceButtonClicked();
            }

            LoadingController.Instance.Hide("MapViewController", "MsgUnableDownloadContent");
        }

        /// <summary>
        /// Picks the level to pass to the space scene: the end level of the current location when
        /// the progress marker sits on the portal, otherwise the number of the level the marker is
        /// on.
        /// </summary>
        private void OpenCardsScreen()
        {
            MapControl currentMapControl = MapView.MapProgressView.Current;
            int levelToLoad = -1;
            if (currentMapControl is PortalView)
            {
                var locationName = _curLocationView.MainLocation.LocationName;
                levelToLoad = LocationDataBase.Instance.GetLocationStaticDataByLocationName(locationName).LevelIndexEnd;
            }
            else
            {
                levelToLoad = LocationDBInfoProvider.LevelIdToNumber(currentMapControl.ID);
            }

            MapController.Instance.SetCurrentLevelNumber(levelToLoad);
            NavigationManager.Instance.Next(ApplicationInfo.GetSceneName(TypeScenes.space));
        }

        /// <summary>
        /// A closed or missing portal shows the coming-soon popup instead of opening the cards
        /// screen.
        /// </summary>
        private void MapViewPortalButtonClicked()
        {
            if (_portalView != null && _portalView.IsOpened())
            {
                MapViewSpaceButtonClicked();
            }
            else
            {
                _comingSoonPopup.Show();
            }
        }

        private void RemoveLoadOutViewHandlers()
        {
            if (LoadOutView != null)
            {
                LoadOutView.PlayButtonClicked -= LoadOutViewOnPlayButtonClicked;
                LoadOutView.ConnectFBButtonClicked -= LoadOutViewOnConnectFBButtonClicked;
                LoadOutView.BoostsView.ItemClicked -= BoostsViewOnItemClicked;
            }
        }

        /// <summary>
        /// Opens the portal door if there is one, waits one second, then waits as long as the
        /// eagle's jump animation reports through its ref argument before calling onCompleteAnim.
        /// </summary>
        private IEnumerator StartAnimEndLocationCoroutine(Action onCompleteAnim)
        {
            if (Portal != null)
                Portal.OpenDoor(false);

            yield return new WaitForSeconds(1.0f);

            float duration = 0f;
            _mapEagleAnim.PlayAnimJumpToPortal(ref duration);
            yield return new WaitForSeconds(duration);

            if (onCompleteAnim != null)
            {
                onCompleteAnim();
            }
        }

        /// <summary>
        /// Editor context-menu action that fills the serialized view fields from UIController; it
        /// writes the fields directly, so no handlers are moved as the property setters would.
        /// </summary>
        [ContextMenu("CachAllWindow")]
        private void CachAllWindow()
        {
            _loadOutView = UIController.Instance.Get<LoadOutView>();
            _mapMenuView = UIController.Instance.Get<MapMenuView>();
            _mapView = UIController.Instance.Get<MapView>();
            _challengesView = UIController.Instance.Get<ChallengesView>();
            _comingSoonPopup = UIController.Instance.Get<ComingSoonPopup>();
            _exitFromGameView = UIController.Instance.Get<ExitFromGameView>();
        }
    }
}
