/*
 * Decides whether a boss-completion event is due for the location of a finished level, and
 * remembers per location that it was sent. Creating it looks up the level's location and loads the
 * stored flag. IsNeedSendEvent is true only for locations 3 and 5 while that flag is unset. The
 * caller takes the id and data from GetEventID and GetEventData. SendEvent only sets and saves the
 * flag, so the event is not due again for that location.
 */
using System.Collections.Generic;
using Analytics.DataProvider;
using Assets.Scripts.CardsScreen.DataBase;
using Assets.Scripts.CardsScreen.Model;
using CodeStage.AntiCheat.ObscuredTypes;


    public class BossCompleteAf
    {
        private const string BOSS_COMPLETE_KEY_FORMAT = "boss_{0}_complete_key";

        private readonly LevelResultData _levelResultData;

        private bool _isEventWasSended;

        private int _locationNumber;
        /// <summary>
        /// Location ids that have a boss-completion event.
        /// </summary>
        private readonly int[] _bossLocationRules = {3, 5};

        private BossCompleteAf(LevelResultData levelResultData)
        {
            _levelResultData = levelResultData;
            LocationStaticData locationData = LocationDataBase.Instance.GetLocationStaticDataByLevel(_levelResultData.LevelNumber);
            _locationNumber = locationData.LocationID;
            
            LoadBossCompleteData();
        }

        public static BossCompleteAf Create(LevelResultData levelResultData)
        {
            return new BossCompleteAf(levelResultData);
        }

        public bool IsNeedSendEvent
        {
            get { return _bossLocationRules.Contains(_locationNumber) && !_isEventWasSended; }
        }

        public Dictionary<string, object> GetEventData()
        {
            return new Dictionary<string, object> {{"af_level", _levelResultData.LevelNumber.ToString()}};
        }

        public string GetEventID()
        {
            string eventName = string.Format("af_complete_{0}_boss", _locationNumber);
            return eventName;
        }

        public void SendEvent()
        {
            _isEventWasSended = true;
            SaveBossCompleteData();
        }

        private void SaveBossCompleteData()
        {
            // Uses one key per location; for example, location 5 uses "boss_5_complete_key" and
            // event id "af_complete_5_boss".
            string boosCompleteKey = string.Format(BOSS_COMPLETE_KEY_FORMAT, _locationNumber);
            ObscuredPrefs.SetBool(boosCompleteKey, _isEventWasSended);
        }

        private void LoadBossCompleteData()
        {
            string boosCompleteKey = string.Format(BOSS_COMPLETE_KEY_FORMAT, _locationNumber);
            _isEventWasSended = ObscuredPrefs.GetBool(boosCompleteKey, false);
        }
    }
