/*
 * Loads the bonus-location level list from BonusLocationLevels.json through the shared HTTP
 * manager, repeats the parsed entries ten times into one ordered sequence, and tracks the player's
 * position in it through the profile's IndexLastCompleteLevel. Loading starts in the constructor
 * and again in Initialize, but only Initialize stores a completion callback, and OnEndInit fires
 * it once whether the load succeeded or failed. CurrentLevel, NextLevel and GetLevelDataByOrder
 * return the shared EmptyLevelData instead of null when a lookup misses. OnCompleteLevel advances
 * the stored index and wraps to 0 after the last entry.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.Initializer;
using BubbleBirds5.Logger;
using Boomlagoon.JSON;
using UnityEngine;
using CalveVel.Helpers.Http;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF;
using CalveVel.Profile.Progress;
using Melteria.Logger.Logic.LogProvider;

namespace BubbleBirds5.BonusLocation.Model
{
    public class BonusLevelController : IBonusLevelController, IInitializeItem
    {
        /// <summary>
        /// Shared fallback for failed lookups, with an empty LevelId, LevelNumber 0 and
        /// NumberFlower 1; every caller that gets it receives this same instance.
        /// </summary>
        public static readonly BonuseLevelData EmptyLevelData = new BonuseLevelData();

        private readonly List<BonuseLevelData> _levelSequence = new List<BonuseLevelData>();

        private IBonusLocationProfile _profile;
        private CustomLogProvider _logger;
        private Action _onComplete;

        public BonusLevelController(IBonusLocationProfile profile)
        {
            _profile = profile;
            _logger = PermanentSingleton<LoggerController>.Instance.Logger;
            LoadLevels();
        }

        public BonuseLevelData CurrentLevel
        {
            get
            {
                // The index getter can return -1 when the sequence is empty, so this range check
                // sends that case to the logged fallback as well.
                if (CurrentLevelIndex >= 0 && CurrentLevelIndex < _levelSequence.Count)
                {
                    return _levelSequence[CurrentLevelIndex];
                }

                _logger.LogExceptionFormat(this,
                    "Error get current level of bonus location. Level index {0} no find", CurrentLevelIndex);
                return EmptyLevelData;
            }
        }

        public BonuseLevelData NextLevel
        {
            get
            {
                int nextLevelIndex = CurrentLevelIndex + 1;
                if (nextLevelIndex < _levelSequence.Count)
                {
                    return _levelSequence[nextLevelIndex];
                }

                // Past the end the sequence wraps to its first entry: with 3 entries and current
                // index 2, NextLevel returns entry 0.
                if (_levelSequence.Count > 0)
                {
                    return _levelSequence[0];
                }

                return EmptyLevelData;
            }
        }

        public int CurrentLevelIndex
        {
            get
            {
                // A stored index at or beyond Count is clamped to the last entry and written back
                // to the profile; on an empty sequence this writes -1.
                if (_profile.IndexLastCompleteLevel >= _levelSequence.Count)
                {
                    _profile.IndexLastCompleteLevel = _levelSequence.Count - 1;
                }

                return _profile.IndexLastCompleteLevel;
            }
            private set
            {
                int indexCurrentLevel = value;
                // Values past the end wrap to 0 and negatives also become 0, so OnCompleteLevel on
                // the last entry restarts the sequence from the start.
                if (indexCurrentLevel >= _levelSequence.Count)
                {
                    indexCurrentLevel = 0;
                }

                if (indexCurrentLevel < 0)
                {
                    indexCurrentLevel = 0;
                }

                _profile.IndexLastCompleteLevel = indexCurrentLevel;
                _logger.LogFormat(this, "Set IndexCurrentLevel: {0}", indexCurrentLevel);
            }
        }

        public void Initialize(Action onComplete)
        {
            _onComplete = onComplete;
            LoadLevels();
        }

        public BonuseLevelData GetLevelDataByOrder(int levelOrder)
        {
            // Matches on LevelOrder, the running position assigned during parsing, not on the JSON
            // Level value.
            var data = _levelSequence.Find(x => x.LevelOrder == levelOrder);
            if (data != null)
            {
                return data;
            }

            _logger.LogExceptionFormat(this, "Error get level data! Level order {0} no find", levelOrder);
            return EmptyLevelData;
        }

        public void Destroy()
        {
        }

        public ILevelProgress GetCurrentLevelProgress()
        {
            // Progress starts at zero for the current level's id; with no levels loaded this uses
            // EmptyLevelData's empty id.
            return LevelProgress.Create(CurrentLevel.LevelId, 0, 0);
        }

        public void OnCompleteLevel()
        {
            CurrentLevelIndex++;
        }

        private void LoadLevels()
        {
            var http = PermanentSingleton<XSFHttpManager>.Instance;
            http.GetFileAsString("BonusLocationLevels.json", LoadDataCallback, null);
        }

        private void LoadDataCallback(HttpResult httpResult)
        {
            // A failed request or a parse error leaves the previous sequence in place and still
            // calls _onComplete.
            if (httpResult.ResponseState == HttpResult.ResponseStatesEnum.OK)
            {
                try
                {
                    var levelObjs = JSONArray.Parse(httpResult.ResponseString);
                    ParseLevelData(levelObjs);
                }
                catch (Exception ex)
                {
                    _logger.LogException(this, ex.Message);
                    OnEndInit();
                }
            }
            else
            {
                OnEndInit();
            }
        }

        private void ParseLevelData(JSONArray levelObjs)
        {
            // The old sequence is discarded only here, once the JSON array has parsed.
            _levelSequence.Clear();
            int order = 0;
            // Each JSON entry appears ten times, so 3 entries give 30 items with orders 0 to 29,
            // visiting the entries A, B, C, A, B, C and so on.
            int funcsCount = 10;
            int countLevels = levelObjs.Length * funcsCount;
            for (int i = 0; i < funcsCount; i++)
            {
                foreach (var obj in levelObjs)
                {
                    var item = new BonuseLevelData(obj.Obj, order, GetUILevelNumber(order, _profile.StartLocationLevelOrder, countLevels));
                    _levelSequence.Add(item);
                    order++;
                }
            }

            OnEndInit();
        }

        private int GetUILevelNumber(int currentOrder, int startOrder, int countLevels)
        {
            // Orders from startOrder on are numbered order+1, and earlier orders are numbered
            // after the end: with countLevels 30 and startOrder 5, order 7 becomes 8 and order 2
            // becomes 25+2+1 = 28.
            if (currentOrder >= startOrder)
            {
                return currentOrder + 1;
            }

            int countToEnd = countLevels - startOrder;
            return countToEnd + currentOrder + 1;
        }

        private void OnEndInit()
        {
            // Clearing _onComplete after the call means a later load result does not run the same
            // callback a second time.
            if (_onComplete != null)
            {
                _onComplete();
                _onComplete = null;
            }
        }

        public void PrintLevels()
        {
            // Writes every level id in quotes followed by a comma, with a newline after the item
            // that finds index at 5, so the first line holds six ids and each later line five.
            string str = string.Empty;
            int index = 0;
            foreach (var level in _levelSequence)
            {
                bool enter = false;
                if (index >= 5)
                {
                    enter = true;
                    index = 0;
                }

                str += string.Format("\"{0}\",{1}", level.LevelId,  enter ? "\n" : string.Empty);
                index++;
            }

            Debug.Log(str);
        }
    }
}
