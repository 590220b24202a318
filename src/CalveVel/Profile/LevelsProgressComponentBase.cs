using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using CalveVel.Profile.Progress;

namespace CalveVel.Profile
{
    /// <summary>
    /// Holds the progress of every level reached, ordered by level number in LocationItems, and
    /// saves it as an array under SerializableName. Each added or changed level is reported to the
    /// change handlers as "progress" with the level's progress as the value.
    /// </summary>
    public abstract class LevelsProgressComponentBase : ProfileComponentBase
    {
        private event Action<IProfileComponent, string, object> _propertyChanged;

        protected List<ILevelProgress> LocationItems { get; set; }

        /// <summary>
        /// Stars gained on each planet, by planet index.
        /// </summary>
        protected Dictionary<int, int> PlanetStarsCount { get; set; }

        public abstract string SerializableName { get; }

        public abstract void ValidateLevelProgress();

        /// <summary>
        /// Sets up the empty lists for a component whose constructor did not.
        /// </summary>
        protected void InitBase()
        {
            if (LocationItems == null)
            {
                LocationItems = new List<ILevelProgress>();
            }
            if (PlanetStarsCount == null)
            {
                PlanetStarsCount = new Dictionary<int, int>();
            }
        }

        public IEnumerable<ILevelProgress> GetLevelProgresses()
        {
            return LocationItems.ToArray();
        }

        public ILevelProgress GetLevelProgress(string levelId)
        {
            return LocationItems.Find(x => x.LevelID == levelId);
        }

        public ILevelProgress GetLevelProgress(int levelNumber)
        {
            return LocationItems.Find(x => x.LevelNumber == levelNumber);
        }

        /// <summary>
        /// The reached level with the highest number, played or only opened.
        /// </summary>
        public ILevelProgress GetLastLevelProgress()
        {
            return LocationItems.Count > 0 ? LocationItems[LocationItems.Count - 1] : null;
        }

        /// <summary>
        /// The last level of the locations; without opened levels only levels with stars count.
        /// When no level counts, the first reached level is returned.
        /// </summary>
        public ILevelProgress GetLastLocationLevelProgress(bool withOpened = true)
        {
            if (withOpened)
            {
                return GetLastLevelProgress();
            }
            return GetLastCompletedLevelProgress();
        }

        /// <summary>
        /// The level with the highest number that has stars; without one, the first reached level
        /// (TransitionLocationValidator reads its number in any case).
        /// </summary>
        public ILevelProgress GetLastCompletedLevelProgress()
        {
            return LocationItems.FindLast(x => x.Stars > 0) ?? (LocationItems.Count > 0 ? LocationItems[0] : null);
        }

        public void AddLevelProgress(string levelId, int stars, int points, int attemps = 0, Action<ILevelProgress> callback = null)
        {
            ILevelProgress progress = LevelProgress.Create(levelId, stars, points);
            progress.Attemps = attemps;
            AddLevelProgress(progress, callback);
        }

        /// <summary>
        /// A level already held takes the better values of the given one; a new level is inserted
        /// in order of level number.
        /// </summary>
        public void AddLevelProgress(ILevelProgress progress, Action<ILevelProgress> callback = null)
        {
            ILevelProgress current = GetLevelProgress(progress.LevelID);
            if (current != null)
            {
                current.Merge(progress);
            }
            else
            {
                current = progress;
                int index = LocationItems.FindIndex(x => x.LevelNumber > progress.LevelNumber);
                LocationItems.Insert(index < 0 ? LocationItems.Count : index, progress);
            }

            if (_propertyChanged != null)
            {
                _propertyChanged(this, "progress", current);
            }
            if (callback != null)
            {
                callback(current);
            }
        }

        /// <summary>
        /// Debug helper: levels 1 to count get three stars and the next level is opened.
        /// </summary>
        public void Test_SetOpenLevels(int count)
        {
            for (int i = 1; i <= count; i++)
            {
                AddLevelProgress(string.Format("Level {0}", i), 3, 0);
            }
            AddLevelProgress(string.Format("Level {0}", count + 1), 0, 0);
        }

        public override void Init(JSONObject profileObj)
        {
            JSONArray levels = profileObj.GetArray(SerializableName);
            if (levels == null)
            {
                return;
            }
            LocationItems.Clear();
            foreach (JSONValue level in levels)
            {
                if (level.Obj != null)
                {
                    AddLevelProgress(LevelProgress.Parse(level.Obj));
                }
            }
        }

        public override void ToJSON(JSONObject obj)
        {
            JSONArray levels = new JSONArray();
            foreach (ILevelProgress progress in LocationItems)
            {
                levels.Add(progress.ToJSON());
            }
            obj.Add(SerializableName, levels);
        }

        public override ProfileComponentBase Clone()
        {
            var copy = (LevelsProgressComponentBase)MemberwiseClone();
            copy._propertyChanged = null;
            copy.LocationItems = LocationItems.ConvertAll(x => x.Clone());
            copy.PlanetStarsCount = new Dictionary<int, int>(PlanetStarsCount);
            return copy;
        }

        public override void Merge(ProfileComponentBase other, bool force)
        {
            var levels = other as LevelsProgressComponentBase;
            if (levels != null)
            {
                foreach (ILevelProgress progress in levels.LocationItems)
                {
                    AddLevelProgress(progress.Clone());
                }
            }
        }

        public override void AddPropertyChangeAction(Action<IProfileComponent, string, object> action)
        {
            _propertyChanged -= action;
            _propertyChanged += action;
        }

        public override void RemovePropertyChangeAction(Action<IProfileComponent, string, object> action)
        {
            _propertyChanged -= action;
        }
    }
}
