/*
 * Stores the bonus location's persistent player state, with each value behind a property that
 * reads ObscuredPrefs once and then serves a cached field. Every cache starts at a sentinel (-1,
 * null, DateTime.MinValue or FlowerType.None), and the getter loads from prefs only while the
 * field still holds that sentinel. Every setter updates the field and writes to prefs immediately.
 * When nothing is stored, the counters default to 0, energy to the constructor's defaultEnergy,
 * the timer flag to false, the energy change time to the current local time and the flower type to
 * Type1.
 */
using System;
using BubbleBirds5.BonusLocation.Settings;
using BubbleBirds5.Logger;
using CodeStage.AntiCheat.ObscuredTypes;
using Melteria.Logger.Logic.LogProvider;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.BonusLocation.Model
{
    public sealed class BonusLocationProfile : IBonusLocationProfile
    {
        /// <summary>
        /// Renaming any of these keys makes previously saved values unreachable, and the getters
        /// then return their defaults.
        /// </summary>
        private const string KEY_INDEX_LOCATION = "BLIndexBonuseLocation";
        private const string KEY_LAST_COMPLETE_LEVEL = "BLLastCompleteLevel";
        private const string KEY_NUMBER_ITEMS = "BLNumberCollectItems";
        private const string KEY_NUM_CHEST = "BLNumberCurrentChest";
        private const string KEY_NUM_ENERGY = "BLNumberEnergy";
        private const string KEY_ENERGY_CHANGE_TIME = "BLEnergyChangeTime";
        private const string KEY_STARTED_TIMER = "BLIsWasStartedTimer";
        private const string KEY_LEVEL_SINCE_START = "BLLevelSinceStartTimer";

        private const string KEY_FLOWER_TYPE = "BLCurrentFlowerType";

        /// <summary>
        /// Used as the NumberEnergy default when no value is stored under its key.
        /// </summary>
        private readonly int _defaultEnergy;
        private readonly CustomLogProvider _logger;

        /// <summary>
        /// -1 means not loaded yet; a stored negative value leaves the field at a sentinel, so such
        /// a value is reread from prefs on every get.
        /// </summary>
        private int _indexBonusLocation = -1;
        private int _lastCompleteLevel = -1;
        private int _numberCollectItems = -1;
        private int _numberCurrentChest = -1;
        private int _numberEnergy = -1;
        private bool? _isWasStartedTimer;
        private int _levelSinceStartTimer = -1;
        private DateTime _energyChangeTime = DateTime.MinValue;
        private FlowerType _currentFlowerType = FlowerType.None;

        public BonusLocationProfile(int defaultEnergy)
        {
            _defaultEnergy = defaultEnergy;
            _logger = PermanentSingleton<LoggerController>.Instance.Logger;
        }

        public int IndexBonusLocation
        {
            get
            {
                if (_indexBonusLocation < 0)
                {
                    _indexBonusLocation = ObscuredPrefs.GetInt(KEY_INDEX_LOCATION, 0);
                }

                return _indexBonusLocation;
            }
            set
            {
                // Only this setter logs; the other properties write silently.
                _indexBonusLocation = value;
                _logger.LogFormat(this, "Set IndexBonusLocation: {0}", _indexBonusLocation);
                ObscuredPrefs.SetInt(KEY_INDEX_LOCATION, _indexBonusLocation);
            }
        }

        public int IndexLastCompleteLevel
        {
            get
            {
                if (_lastCompleteLevel < 0)
                {
                    _lastCompleteLevel = ObscuredPrefs.GetInt(KEY_LAST_COMPLETE_LEVEL, 0);
                }

                return _lastCompleteLevel;
            }
            set
            {
                _lastCompleteLevel = value;
                ObscuredPrefs.SetInt(KEY_LAST_COMPLETE_LEVEL, _lastCompleteLevel);
            }
        }

        public int NumberCollectItems
        {
            get
            {
                if (_numberCollectItems < 0)
                {
                    _numberCollectItems = ObscuredPrefs.GetInt(KEY_NUMBER_ITEMS, 0);
                }

                return _numberCollectItems;
            }
            set
            {
                _numberCollectItems = value;
                ObscuredPrefs.SetInt(KEY_NUMBER_ITEMS, _numberCollectItems);
            }
        }

        public int NumberCurrentChest
        {
            get
            {
                if (_numberCurrentChest < 0)
                {
                    _numberCurrentChest = ObscuredPrefs.GetInt(KEY_NUM_CHEST, 0);
                }

                return _numberCurrentChest;
            }
            set
            {
                _numberCurrentChest = value;
                ObscuredPrefs.SetInt(KEY_NUM_CHEST, _numberCurrentChest);
            }
        }

        public int NumberEnergy
        {
            get
            {
                if (_numberEnergy < 0)
                {
                    _numberEnergy = ObscuredPrefs.GetInt(KEY_NUM_ENERGY, _defaultEnergy);
                }

                return _numberEnergy;
            }
            set
            {
                _numberEnergy = value;
                ObscuredPrefs.SetInt(KEY_NUM_ENERGY, _numberEnergy);
            }
        }

        public bool IsWasStartedTimer
        {
            get
            {
                // The ?? with assignment loads the flag on first read and caches it in the
                // nullable, so null means not loaded.
                var state = _isWasStartedTimer
                    ?? (_isWasStartedTimer = ObscuredPrefs.GetBool(KEY_STARTED_TIMER, false));
                return state.Value;
            }
            set
            {
                _isWasStartedTimer = value;
                ObscuredPrefs.SetBool(KEY_STARTED_TIMER, _isWasStartedTimer.Value);
            }
        }

        public int StartLocationLevelOrder
        {
            get
            {
                // Backs StartLocationLevelOrder, which BonusLevelController passes as startOrder
                // when numbering levels for the UI.
                if (_levelSinceStartTimer < 0)
                {
                    _levelSinceStartTimer = ObscuredPrefs.GetInt(KEY_LEVEL_SINCE_START, 0);
                }

                return _levelSinceStartTimer;
            }
            set
            {
                _levelSinceStartTimer = value;
                ObscuredPrefs.SetInt(KEY_LEVEL_SINCE_START, _levelSinceStartTimer);
            }
        }

        public DateTime EnergyChangeTime
        {
            get
            {
                if (_energyChangeTime == DateTime.MinValue)
                {
                    // A missing or empty string yields DateTime.Now, which is cached but not
                    // written to prefs until the setter runs; text that Convert.ToInt64 cannot
                    // parse throws FormatException here.
                    string restoreTimeStr = ObscuredPrefs.GetString(KEY_ENERGY_CHANGE_TIME);
                    _energyChangeTime = !string.IsNullOrEmpty(restoreTimeStr) 
                        ? DateTime.FromBinary(Convert.ToInt64(restoreTimeStr)) 
                        : DateTime.Now;
                }

                return _energyChangeTime;
            }
            set
            {
                _energyChangeTime = value;
                // ToBinary keeps the DateTimeKind, so FromBinary in the getter restores a local or
                // UTC time as it was set.
                ObscuredPrefs.SetString(KEY_ENERGY_CHANGE_TIME, value.ToBinary().ToString());
            }
        }

        public FlowerType CurrentFlowerType
        {
            get
            {
                // A stored value equal to None passes IsDefined, leaves the sentinel in place and
                // is reread on every get.
                if (_currentFlowerType == FlowerType.None)
                {
                    // Type1 serves both as the default when the key is missing and as the fallback
                    // for an integer that is not a defined FlowerType.
                    int val = ObscuredPrefs.GetInt(KEY_FLOWER_TYPE, (int)FlowerType.Type1);
                    if (Enum.IsDefined(typeof(FlowerType), val))
                    {
                        _currentFlowerType = (FlowerType)val;
                    }
                    else
                    {
                        _currentFlowerType = FlowerType.Type1;
                    }
                }

                return _currentFlowerType;
            }
            set
            {
                _currentFlowerType = value;
                ObscuredPrefs.SetInt(KEY_FLOWER_TYPE, (int)_currentFlowerType);
            }
        }
    }
}
