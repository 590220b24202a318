/*
 * Holds the player's profile as a set of components attached to one ProfileEntity. Cached
 * properties look each component up by type. SetEmptyProfile builds a fresh set of components with
 * starting values, and SetDefaultProfile adds default item counts on top of it. The level progress
 * created there feeds CreateMapProgress, which turns each stored level result into an ordered map
 * progress that GetMapProgress and SetLevelProgress then use, so the profile must be set up before
 * the map is built. A static current planet id sits apart from any instance; it is persisted in
 * ObscuredPrefs and announced through an event.
 */
using BubbleBirds5.Model.Boosts;
using BubbleBirds5.Model.Map;
using BubbleBirds5.Model.Permanents;
using BubbleBirds5.Model.PowerUps;
using BubbleBirds5.MetaGame.Controller;
using CodeStage.AntiCheat.ObscuredTypes;
using CalveVel.Profile;
using CalveVel.Profile.Progress;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using CalveVel.Model.Currency;
using CalveVel.Tutorial;
using Settings = BubbleBirds5.Settings;
using CalveVel.Model.Rewards;

namespace BubbleBirds5.Model.Profile
{
    public class Profile : ProfileEntity<Profile>
    {
        /// <summary>
        /// Raised with the new id only when the setter actually changes the stored planet id, and
        /// never while the meta game is active.
        /// </summary>
        public static event Action<int> OnCurrentPlanetChange;

        /// <summary>
        /// Cache for the persisted planet id. Because it is static, one value is shared by every
        /// profile, and the flag makes the first read outside the meta game load it from prefs
        /// once.
        /// </summary>
        private static bool _isCurrentPlanetIdInitialized;
        private static int _currentPlanetId;

        public static int CurrentPlanetId
        {
            get
            {
                // While the meta game runs, the planet is fixed at 1 and neither the cache nor
                // prefs are read.
                if (MetaGameController.Instance.IsMetaGameActive)
                {
                    return 1;
                }
                if (!_isCurrentPlanetIdInitialized)
                {
                    _isCurrentPlanetIdInitialized = true;
                    // When prefs hold no value, the first read falls back to CurrentPlanetIds[0],
                    // which is 0 because that array is newly made with one default element.
                    _currentPlanetId = ObscuredPrefs.GetInt(ProfileConsts.CurrentPlanetIdPefsKey, CurrentPlanetIds[0]);
                }
                return _currentPlanetId;
            }
            set
            {
                // Writes made during the meta game are dropped, so they are neither saved nor
                // announced.
                if (MetaGameController.Instance.IsMetaGameActive)
                {
                    return;
                }
                // Assigning the same value does nothing. A new value is cached, saved to prefs and
                // then passed to subscribers, in that order.
                if (_currentPlanetId != value)
                {
                    _currentPlanetId = value;
                    ObscuredPrefs.SetInt(ProfileConsts.CurrentPlanetIdPefsKey, _currentPlanetId);

                    if (OnCurrentPlanetChange != null)
                    {
                        OnCurrentPlanetChange(_currentPlanetId);
                    }
                }
            }
        }
        /// <summary>
        /// Builds a new one-element array on each call, so index 0 is always 0.
        /// </summary>
        private static int[] CurrentPlanetIds
        {
            get
            {
                return new int[1];
            }
        }
        #region properties getters/setters (expandable properties)

        #region LimitedOffersProfileComponent
        private LimitedOffersProfileComponent _limitedOffersProfileComponent;
        /// <summary>
        /// Like the other component properties here, the getter finds the component by type on
        /// first use and caches it. If none is attached it returns null and looks again on the next
        /// read. The private setter lets SetEmptyProfile store the instance it creates, so reads
        /// return that instance without a lookup.
        /// </summary>
        public LimitedOffersProfileComponent LimitedOffersProfileComponent
        {
            get
            {
                return _limitedOffersProfileComponent ?? (_limitedOffersProfileComponent = (LimitedOffersProfileComponent)GetComponent(typeof(LimitedOffersProfileComponent)));
            }
            private set
            {
                _limitedOffersProfileComponent = value;
            }
        }
        #endregion
        #region Currency
        private GameCurrencyComponent _currency;
        public GameCurrencyComponent Currency
        {
            get
            {
                return _currency ?? (_currency = (GameCurrencyComponent)GetComponent(typeof(GameCurrencyComponent)));
            }
            private set
            {
                _currency = value;
            }
        }
        #endregion
        #region Energy
        private EnergyComponent _energy;
        public EnergyComponent Energy
        {
            get
            {
                return _energy ?? (_energy = (EnergyComponent)GetComponent(typeof(EnergyComponent)));
            }
            private set
            {
                _energy = value;
            }
        }
        #endregion

        #region LevelsProgressComponent
        /// <summary>
        /// _baseProgress has no lookup fallback. Only SetEmptyProfile assigns it, so GetProgress
        /// returns null until that has run.
        /// </summary>
        private LevelsProgressComponentBase _baseProgress;
        private LevelsProgressComponentBase _metaProgress;
        public LevelsProgressComponentBase GetProgress()
        {
            return _baseProgress;
        }
        #endregion
        #region PlayerSettings
        private PlayerSettingsComponent _settings;
        public PlayerSettingsComponent Settings
        {
            get
            {
                return _settings ?? (_settings = (PlayerSettingsComponent)GetComponent(typeof(PlayerSettingsComponent)));
            }
            private set
            {
                _settings = value;
            }
        }
        #endregion
        #region PowerUps
        private PowerUpsComponent _powerUps;
        public PowerUpsComponent PowerUps
        {
            get
            {
                return _powerUps ?? (_powerUps = (PowerUpsComponent)GetComponent(typeof(PowerUpsComponent)));
            }
            private set
            {
                _powerUps = value;
            }
        }
        #endregion
        #region Boosts
        private BoostsComponent _boosts;
        public BoostsComponent Boosts
        {
            get
            {
                return _boosts ?? (_boosts = (BoostsComponent)GetComponent(typeof(BoostsComponent)));
            }
            private set
            {
                _boosts = value;
            }
        }
        #endregion
        #region Permanents
        private PermanentComponent _permanents;
        public PermanentComponent Permanents
        {
            get
            {
                return _permanents ?? (_permanents = (PermanentComponent)GetComponent(typeof(PermanentComponent)));
            }
            private set
            {
                _permanents = value;
            }
        }
        #endregion
        #region Quest
        private QuestComponent _quest;
        public QuestComponent Quests
        {
            get
            {
                return _quest ?? (_quest = (QuestComponent)GetComponent(typeof(QuestComponent)));
            }
            private set
            {
                _quest = value;
            }
        }
        #endregion
        #region Challenges
        private ChallengesComponent _challenges;
        public ChallengesComponent Challenges
        {
            get
            {
                return _challenges ?? (_challenges = (ChallengesComponent)GetComponent(typeof(ChallengesComponent)));
            }
            private set
            {
                _challenges = value;
            }
        }
        #endregion
        #region ClientData
        private ClientDataComponent _clientData;
        public ClientDataComponent ClientData
        {
            get
            {
                return _clientData ?? (_clientData = (ClientDataComponent)GetComponent(typeof(ClientDataComponent)));
            }
            private set
            {
                _clientData = value;
            }
        }
        #endregion
        #region Reward
        private VideoAdsRewardComponent _videoAdsReward;
        public VideoAdsRewardComponent VideoAdsReward
        {
            get
            {
                return _videoAdsReward ?? (_videoAdsReward = (VideoAdsRewardComponent)GetComponent(typeof(VideoAdsRewardComponent)));
            }
            private set
            {
                _videoAdsReward = value;
            }
        }
        #endregion
        #region TimerItems
        private TimerItemsComponent _timerItems;
        public TimerItemsComponent TimerItems
        {
            get
            {
                return _timerItems ?? (_timerItems = (TimerItemsComponent)GetComponent(typeof(TimerItemsComponent)));
            }
            private set
            {
                _timerItems = value;
            }
        }
        #endregion

        #region Requests
        private RequestsComponent _requests;
        /// <summary>
        /// SetEmptyProfile attaches the requests, invite response and tutorial components without
        /// storing them here, so the first read of each of these properties resolves it through
        /// GetComponent.
        /// </summary>
        public RequestsComponent Requests
        {
            get
            {
                return _requests ?? (_requests = (RequestsComponent)GetComponent(typeof(RequestsComponent)));
            }
            private set
            {
                _requests = value;
            }
        }
        #endregion

        #region Invite Response
        private InviteResponseComponent _inviteResponse;
        public InviteResponseComponent InviteResponse
        {
            get
            {
                return _inviteResponse ?? (_inviteResponse = (InviteResponseComponent)GetComponent(typeof(InviteResponseComponent)));
            }
            private set
            {
                _inviteResponse = value;
            }
        }
        #endregion

        #region Tutorial
        private TutorialComponent _tutorial;
        public TutorialComponent Tutorial
        {
            get
            {
                return _tutorial ?? (_tutorial = (TutorialComponent)GetComponent(typeof(TutorialComponent)));
            }
            private set
            {
                _tutorial = value;
            }
        }
        #endregion

        #region Inventory
        private InventoryComponent _inventory;
        public InventoryComponent Inventory
        {
            get
            {
                return _inventory ?? (_inventory = (InventoryComponent)GetComponent(typeof(InventoryComponent)));
            }
            private set
            {
                _inventory = value;
            }
        }
        #endregion

        #region Offers
        private OffersComponent _offers;
        public OffersComponent Offers
        {
            get
            {
                return _offers ?? (_offers = (OffersComponent)GetComponent(typeof(OffersComponent)));
            }
            private set
            {
                _offers = value;
            }
        }
        #endregion

        #region Collections
        private CollectionsComponent _collections;
        /// <summary>
        /// There is no setter. SetEmptyProfile writes _collections directly, and it does the same
        /// for _bonusLocation and _inventory.
        /// </summary>
        public CollectionsComponent Collections
        {
            get
            {
                return _collections ?? (_collections = (CollectionsComponent)GetComponent(typeof(CollectionsComponent)));
            }
        }
        #endregion

        #region BonusLocation
        private BonusLocationComponent _bonusLocation;
        public BonusLocationComponent BonusLocation
        {
            get
            {
                return _bonusLocation ?? (_bonusLocation = (BonusLocationComponent)GetComponent(typeof(BonusLocationComponent)));
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Calls the base first, then creates and attaches a new instance of each component. Each
        /// is configured before it is attached, and its cached reference is replaced through the
        /// setter or field so later reads return the new instance and not one found earlier.
        /// </summary>
        internal override void SetEmptyProfile()
        {            
            base.SetEmptyProfile();

            #region LimitedOffersProfile
            this.LimitedOffersProfileComponent = new LimitedOffersProfileComponent();

            AddComponent(LimitedOffersProfileComponent);
            #endregion

            #region currency set
            GameCurrencyComponent currency = new GameCurrencyComponent();
            // An empty profile has a single currency, under the key goldCoins.
            GameCurrency goldCoins = new GameCurrency("goldCoins");
            currency.AddGameCurrency(goldCoins);
            Currency = currency;
            AddComponent(currency);
            #endregion

            #region base progress
            _baseProgress = new LevelsProgressComponent();
            // Seeds one progress entry named Level 1 with all-zero values; if that reads back with
            // zero stars, CreateMapProgress marks it Opened.
            _baseProgress.AddLevelProgress("Level 1", 0, 0, 0, null);
            AddComponent(_baseProgress);
            #endregion

            #region PowerUps
            PowerUpsComponent powerUps = new PowerUpsComponent();
            this.PowerUps = powerUps;
            AddComponent(powerUps);
            #endregion

            #region Boosts
            BoostsComponent boosts = new BoostsComponent();
            this.Boosts = boosts;
            AddComponent(boosts);
            #endregion

            #region Permanents
            PermanentComponent permanents = new PermanentComponent();
            this.Permanents = permanents;
            AddComponent(permanents);
            #endregion

            #region Challenges
            ChallengesComponent challenges = new ChallengesComponent();
            this.Challenges = challenges;
            AddComponent(challenges);
            #endregion

            #region ClientData
            ClientDataComponent clientData = new ClientDataComponent();
            this.ClientData = clientData;
            AddComponent(clientData);
            #endregion

            #region VideoAdsReward
            VideoAdsRewardComponent adsReward = new VideoAdsRewardComponent();
            this.VideoAdsReward = adsReward;
            AddComponent(adsReward);
            #endregion
            #region TimerItems
            TimerItemsComponent timerItems = new TimerItemsComponent();
            this.TimerItems = timerItems;
            AddComponent(timerItems);
            #endregion
            #region PlayerSettings
            PlayerSettingsComponent settings = new PlayerSettingsComponent();
            // Music and sound start on and rate starts off. The tutorial setting is stored as the
            // enum member's name string, not as a bool.
            settings.AddPlayerSettings("music", true);
            settings.AddPlayerSettings("sound", true);
            settings.AddPlayerSettings("rate", false);
            settings.AddPlayerSettings("tutorial", TutorialShowType.Always.ToString());
            this.Settings = settings;
            AddComponent(settings);
            #endregion
            #region Energy
            EnergyComponent energy = new EnergyComponent();
            // Passes 5 and the refill span from gameplay settings. The Energy property is set only
            // after the component is attached.
            energy.Init(5, BubbleBirds5.Settings.GameplaySettings.Profile.RefillEnergySpan);
            AddComponent(energy);
            Energy = energy;
            #endregion
            #region ProfileUpdates
            RequestsComponent requests = new RequestsComponent();
            // Only these three request types are registered as supported.
            requests.AddSupportedTypes(new string[] { "energy", "paygates", "randombeg" });
            AddComponent(requests);

            InviteResponseComponent inviteResponse = new InviteResponseComponent();
            AddComponent(inviteResponse);

            TutorialComponent tutorial = new TutorialComponent();
            AddComponent(tutorial);

            OffersComponent offers = new OffersComponent();
            this.Offers = offers;
            AddComponent(offers);

            QuestComponent quest = new QuestComponent();
            this.Quests = quest;
            AddComponent(quest);

            _collections = new CollectionsComponent();
            AddComponent(_collections);

            _bonusLocation = new BonusLocationComponent();
            // Bonus location and inventory get explicit serialization types. The inventory is
            // marked local and is initialised from an empty JSON object before it is attached.
            _bonusLocation.ComponentType = ComponentTypeEnum.Serializibale;
            AddComponent(_bonusLocation);

            _inventory = new InventoryComponent();
            _inventory.ComponentType = ComponentTypeEnum.SerializibaleLocal;
            _inventory.Init(new Boomlagoon.JSON.JSONObject());
            AddComponent(_inventory);

            #endregion
        }
        /// <summary>
        /// Calls SetEmptyProfile, so the counts below must be set after it: it replaces PowerUps,
        /// Boosts and Permanents with new instances, and values set earlier would land on the
        /// discarded ones. Each power-up and boost type listed gets 3, and every permanent listed
        /// starts unpurchased.
        /// </summary>
        internal override void SetDefaultProfile()
        {
            base.SetDefaultProfile();

            SetEmptyProfile();

            this.PowerUps.SetPowerUpCount(PowerUpType.Bomb, 3);
            this.PowerUps.SetPowerUpCount(PowerUpType.Rainbow, 3);
            this.PowerUps.SetPowerUpCount(PowerUpType.Fire, 3);
            this.Boosts.SetBoostCount(GameBoostType.ExtraMoves, 3);
            this.Boosts.SetBoostCount(GameBoostType.BossHP, 3);
            this.Boosts.SetBoostCount(GameBoostType.ComboPowerUps, 3);

            this.Permanents.SetPurchaseStatePermanent(PermanentType.UnlimLives, false);
            this.Permanents.SetPurchaseStatePermanent(PermanentType.SuperBird, false);
            this.Permanents.SetPurchaseStatePermanent(PermanentType.ExtendAimer, false);
            this.Permanents.SetPurchaseStatePermanent(PermanentType.NoAds, false);
        }

        /// <summary>
        /// Rebuilds _mapProgressBase from the current level progress list. The change handlers are
        /// read, detached for the whole rebuild and then re-attached as the same set. Each level is
        /// keyed by LevelNumber - 1, so level numbers must be unique: a duplicate key makes
        /// Dictionary.Add throw before the handlers are restored.
        /// </summary>
        public void CreateMapProgress(DateTime currentTime)
        {
            IEnumerable<Action<IProfileComponent, string, object>> handlers = GetHandlers();

            RemoveHandlers();

            Dictionary<int, IMapElementProgress> mapElements = new Dictionary<int, IMapElementProgress>();

            List<int> starsAtTier = new List<int>() { 0 };
            List<int> tierRes = new List<int>() { 0 };
            bool levelOneExists = false;
            // GetProgress must be non-null here, so SetEmptyProfile has to have run first.
            foreach (ILevelProgress levelProgress in GetProgress().GetLevelProgresses())
            {
                LevelElementProgress elementProgress = new LevelElementProgress(levelProgress.LevelID, levelProgress.Stars, levelProgress.Points, levelProgress.Attemps);

                if(elementProgress.MapElementID == "Level 1")
                {
                    levelOneExists = true;
                }

                // A level with at least one star is Finished and its stars are added to the tier 0
                // totals. A level with zero stars is left Opened.
                if(levelProgress.Stars > 0)
                {
                    elementProgress.State = MapElementProgressState.Finished;
                    int tier = 0;
                    while(starsAtTier.Count - 1 < tier)
                    {
                        starsAtTier.Add(0);
                        tierRes.Add(0);
                    }
                    int val = starsAtTier[tier];
                    val = val + levelProgress.Stars;
                    starsAtTier[tier] = val;

                    int val1 = tierRes[tier];
                    val1 = val1 + 1;
                    tierRes[tier] = val1;
                }
                else
                {
                    elementProgress.State = MapElementProgressState.Opened;
                }

                // Example: LevelNumber 3 is stored at key 2.
                int levelIndex = levelProgress.LevelNumber - 1;
                mapElements.Add(levelIndex, elementProgress);
            }

            // When no stored level has the ID Level 1, a zero-valued Level 1 is placed at key 0 so
            // the map always has a first element. A stored level numbered 1 under a different ID
            // already holds key 0, and this Add would then throw.
            if (!levelOneExists)
            {
                mapElements.Add(0, new LevelElementProgress("Level 1", 0, 0, 0));
            }

            // Sorting the keys in ascending order puts elements in level order, whatever order the
            // progress list had. For example, keys 2, 0 and 1 become 0, 1 and 2.
            List<int> mapElementIDs = mapElements.Select(mapElementProgress => mapElementProgress.Key).ToList();
            mapElementIDs.Sort(ElementNumberComparison);
            List<IMapElementProgress> mapElementsProgresses = mapElementIDs.Select(mapElementNumber => mapElements[mapElementNumber]).ToList();
            // Null entries are dropped before MapProgress.Create receives the sequence.
            IEnumerable<IMapElementProgress> sortedMapElements = mapElementsProgresses.Where(x => x != null);
            _mapProgressBase = MapProgress.Create(sortedMapElements, false);

            AddHandlers(handlers);
        }

        /// <summary>
        /// Appends a new element built from the level's ID, stars, points and attempts to the
        /// current map progress. No Finished or Opened state is set here, and GetMapProgress
        /// returns null until CreateMapProgress has run.
        /// </summary>
        private void SetLevelProgress(ILevelProgress levelProgress)
        {
            LevelElementProgress levelElementProgress = new LevelElementProgress(levelProgress.LevelID, levelProgress.Stars, levelProgress.Points, levelProgress.Attemps);
            GetMapProgress().AddMapElement(levelElementProgress);
        }

        /// <summary>
        /// Gives ascending order by subtraction: comparing 0 with 2 gives -2, so key 0 sorts first.
        /// </summary>
        private int ElementNumberComparison(int i, int i1)
        {
            return i - i1;
        }

        /// <summary>
        /// Returns the map built by the last CreateMapProgress call, or null before the first call.
        /// </summary>
        public MapProgress GetMapProgress()
        {
            return _mapProgressBase;
        }

        

        private MapProgress _mapProgressBase;
        private MapProgress _mapProgressMeta;

        public override bool Equals(object obj)
        {
            Profile prof = obj as Profile;
            if (prof == null)
            {
                return false;
            }
            return true;
        }

        public Profile Clone()
        {
            Profile clone = new Profile();
            return clone;
        }
    }
}
