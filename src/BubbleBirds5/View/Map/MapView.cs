/*
 * Hosts the current planet's LocationViewManager and fills its LocationControl and LevelControl
 * tree with level file data and player progress. SetPlanet has to come first: the LevelsContainer
 * and GameProgress setters walk Locations, which is null until a planet is set, so Locations.Count
 * would throw. The GameProgress setter also registers a change callback that pushes later
 * single-level updates into the matching LevelControl, and OnDisable removes it. Star totals are
 * computed only inside that setter. Enabling and disabling are broadcast through a static event.
 */
using System.Collections.Generic;
using UnityEngine;
using CalveVel.Profile;
using CalveVel.Profile.Progress;
using CalveVel.Users;
using BubbleBirds5.Controller.Map;
using BubbleBirds5.Model.Level;
using BubbleBirds5.View.Map.Controls;
using System;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.Logger;
using Melteria.Logger.Logic.LogProvider;

namespace BubbleBirds5.View.Map
{
    public class MapView : MonoBehaviour
    {
        [SerializeField]
        private MapProgressView _mapProgressView;

        [SerializeField]
        private Transform _parentMapPlanet;

        [SerializeField]
        private Transform _anchorScrollTop;

        //--data
        private int _loadedTextures;

        //-logic-
        private LocationViewManager _curLocationView;
        /// <summary>
        /// Sum of 3 stars per level over every reached location. It is computed in the GameProgress
        /// setter and not updated by later progress changes.
        /// </summary>
        private int _totalStars;
        /// <summary>
        /// Sum of earned stars over levels that have progress, recomputed only when GameProgress is
        /// assigned.
        /// </summary>
        private int _currentStars;
        private LevelsProgressComponentBase _gameProgress;
        private LevelsContainer _levelsContainer;
        private bool _enableLog = false;
        private User _currentUser;

        /// <summary>
        /// Obtained in Awake. The LevelsContainer setter logs through it, so that setter depends on
        /// Awake having run.
        /// </summary>
        private CustomLogProvider _logger;

        //--delegates--
        public static event Action<bool> OnEnabled;

        //--props--
        public MapProgressView MapProgressView { get { return _mapProgressView; } }

        public Transform ParentMapPlanet { get { return _parentMapPlanet; } }

        public LevelsProgressComponentBase GameProgress
        {
            get
            {
                return _gameProgress;
            }
            set
            {
                _gameProgress = value;
                if (_gameProgress != null)
                {
                    // Each assignment adds the callback, and DestroyReference removes it from the
                    // component current at disable time.
                    _gameProgress.AddPropertyChangeAction(GameProgressOnChange);
                }

                //--fill locationsView -
                int locCount = Locations.Count;
                // Both counters restart at zero on every assignment, so they reflect only the
                // newly assigned progress.
                _totalStars = 0;
                _currentStars = 0;
                for (int locationIndex = 0; locationIndex < locCount; locationIndex++)
                {
                    int levelsCount = Locations[locationIndex].Levels.Count;

                    // A location counts toward the total once the last progressed level number
                    // reaches StartLevelIndex - 1. Example: StartLevelIndex 21 with last level 20
                    // qualifies, and 10 levels add 30 stars.
                    if (_gameProgress != null && _gameProgress.GetLastLocationLevelProgress().LevelNumber >= Locations[locationIndex].StartLevelIndex - 1)
                    {
                        _totalStars += Locations[locationIndex].Levels.Count * 3;
                    }

                    for (int levelIndex = 0; levelIndex < levelsCount; levelIndex++)
                    {
                        // With null progress, every level has its progress cleared and is
                        // disabled. A level is enabled exactly when progress exists for its ID.
                        ILevelProgress levelProgress = _gameProgress != null ? _gameProgress.GetLevelProgress(Locations[locationIndex].Levels[levelIndex].ID) : null;
                        Locations[locationIndex].Levels[levelIndex].LevelProgress = levelProgress;
                        Locations[locationIndex].Levels[levelIndex].Enabled = levelProgress != null;
                        if(levelProgress!=null)
                        {
                            _currentStars += levelProgress.Stars;
                        }
                    }
                }
            }
        }
        
        private List<LocationControl> Locations
        {
            get
            {
                return _curLocationView != null ? _curLocationView.Locations : null;
            }
        }

        /// <summary>
        /// Reacts only to the "progress" property of a LevelsProgressComponent. It stops at the
        /// first level whose ID matches, stores the progress and enables the level. The star
        /// counters are not changed here.
        /// </summary>
        private void GameProgressOnChange(IProfileComponent component, string propertyName, object value)
        {
            if (component is LevelsProgressComponent && propertyName == "progress")
            {
                ILevelProgress levelProgress = value as ILevelProgress;
                int locationsCount = Locations.Count;
                for (int i = 0; i < locationsCount; i++)
                {
                    int levelCount = Locations[i].Levels.Count;
                    for (int j = 0; j < levelCount; j++)
                    {
                        if (Locations[i].Levels[j].ID == levelProgress.LevelID)
                        {
                            Locations[i].Levels[j].LevelProgress = levelProgress;
                            Locations[i].Levels[j].Enabled = true;
                            return;
                        }
                    }
                }
            }
        }

        //--props--
        public LevelsContainer LevelsContainer
        {
            get
            {
                return _levelsContainer;
            }
            set
            {
                _levelsContainer = value;
                // Logs the container's string form before filling the levels.
                _logger.LogFormat(this, "MapView {0}", _levelsContainer.ToString());

                int locationsCount = Locations.Count;
                for (int i = 0; i < locationsCount; i++)
                {
                    int levelCount = Locations[i].Levels.Count;
                    for (int j = 0; j < levelCount; j++)
                    {
                        //--fill level data--
                        try
                        {
                            // If the lookup throws for any reason, that level keeps its previous
                            // Level value and the loop moves on to the next level.
                            LevelFileData levelFileData = _levelsContainer.Items[Locations[i].Levels[j].ID];
                            Locations[i].Levels[j].Level = levelFileData;
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                    }
                }
            }
        }

        public User CurrentUser
        {
            get
            {
                return _currentUser;
            }
            set
            {
                _currentUser = value;
                // Forwards the user to MapProgressView, which must be assigned before this setter
                // is used.
                MapProgressView.User = value;
            }
        }

        public bool Showed { get; private set; }

        void Awake()
        {
            _logger = PermanentSingleton<LoggerController>.Instance.Logger;
        }

        void OnEnable()
        {
            FireOnEnabledEvent(true);
        }

        void OnDisable()
        {            
            FireOnEnabledEvent(false);
            // The progress callback is removed on disable. Re-enabling does not restore it; only
            // assigning GameProgress again does.
            DestroyReference();
        }

        //--logic--
        public void SetPlanet(LocationViewManager locationView)
        {      
            _curLocationView = locationView;

            // The planet is reparented under the scroll root and its local position and scale are
            // reset, so it sits at the origin unscaled.
            _curLocationView.transform.SetParent(_parentMapPlanet);
            _curLocationView.transform.localPosition = Vector3.zero;
            _curLocationView.transform.localScale = Vector3.one;

            // The scroll view is optional. When present, its position is recomputed for the new
            // content.
            var ScrollView = _parentMapPlanet.GetComponent<UIScrollView>();
            if(ScrollView != null ) ScrollView.UpdatePosition();

            // MapProgressView is pointed at the same planet so its progress display matches the
            // hosted locations.
            MapProgressView.SetLocation(locationView);
        }

        void OnStoppedMoving()
        {
        }

        private void DestroyReference()
        {
            if (GameProgress != null)
            {
                GameProgress.RemovePropertyChangeAction(GameProgressOnChange);
            }
        }

        public int GetTotalStars()
        {
            return _totalStars;
        }

        public int GetCurrentStars()
        {
            return _currentStars;
        }

        /// <summary>
        /// Matches on the loaded file data's LevelID rather than the control's ID, so levels
        /// without a loaded Level never match. It returns the first match in location order, or
        /// null when no planet is set or nothing matches.
        /// </summary>
        public LevelControl GetLevelControl(string levelID)
        {
            if(Locations == null)
                return null;

            foreach(LocationControl location in Locations)
            {                
                if(location.Levels == null) 
                    continue;

                bool predicate(LevelControl x)
                {
                    return x.Level != null && x.Level.LevelID == levelID;
                }

                var level = location.Levels.Find(predicate);
                if(level != null)
                    return level;
            }
            return null;
        }

        /// <summary>
        /// The event is static, so subscribers are notified by every MapView instance without
        /// knowing which one fired.
        /// </summary>
        private void FireOnEnabledEvent(bool isEnabled)
        {
            if (OnEnabled != null)
            {
                OnEnabled(isEnabled);
            }
        }
    }
}
