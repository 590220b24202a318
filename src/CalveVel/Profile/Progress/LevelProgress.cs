/*
 * Holds one level's result (ID, stars, points and attempts), parses it from JSON and writes it
 * back, and raises Change whenever Stars, Points or Attemps actually changes. The level number is
 * derived from the ID. OldStars keeps the star count from before the last change, so callers can
 * compare the two until ResetOldStars syncs them. Merge combines two results for the same level by
 * keeping the larger value of each field.
 */
using System;
using Boomlagoon.JSON;
using CalveVel.Model.HighScores;

namespace CalveVel.Profile.Progress
{
    public class LevelProgress : ILevelProgress
    {
        public event Action<ILevelProgress> Change;

        public string LevelID
        {
            get { return _LevelID; }
            private set
            {
                _LevelID = value;
                // The number is recomputed on every ID assignment, so LevelNumber needs no setter
                // of its own.
                _LevelNumber = GetLevelNumber(_LevelID);
            }
        }

        public int Stars
        {
            get { return _stars; }
            set
            {
                if (_stars != value)
                {
                    // Only a count that was set before, not the initial -1, is recorded. For
                    // example, Create with 2 stars leaves OldStars unset, and a later Stars = 3
                    // makes OldStars 2.
                    if (_stars >= 0)
                        OldStars = _stars;

                    _stars = value;

                    if (Change != null)
                        Change(this);
                }
            }
        }

        public int OldStars
        {
            get
            {
                // While unset, OldStars mirrors the current Stars, so a freshly created level
                // reports no star change.
                if (_oldStars < 0) return Stars;
                return _oldStars;
            }
            set
            {
                if (_oldStars != value)
                    _oldStars = value;
            }
        }

        public int Points
        {
            get { return _points; }
            set
            {
                if (_points != value)
                {
                    _points = value;

                    if (Change != null)
                        Change(this);
                }
            }
        }

        public int Attemps
        {
            get { return _attemps; }
            set
            {
                if (_attemps != value)
                {
                    _attemps = value;
                    if (Change != null)
                    {
                        Change(this);
                    }
                }
            }
        }

        public int LevelNumber
        {
            get { return _LevelNumber; }
        }

        public static LevelProgress Parse(string str)
        {
            return Parse(JSONObject.Parse(str));
        }

        public static LevelProgress Parse(JSONObject obj)
        {
            if (obj == null)
            {
                // Since _logger is otherwise set only by the instance constructor, it may still be
                // null here if no LevelProgress has been constructed.
                if (_logger == null)
                    _logger = BubbleBirds5.Logger.LoggerController.Instance.Logger;
                _logger.Log("#LevelProgress", null, "Null obj");
                return null;
            }
            var newLevel = new LevelProgress();
            newLevel.Init(obj);
            return newLevel;
        }

        public static LevelProgress Create(string levelID, int stars, int points)
        {
            var level = new LevelProgress();
            level.LevelID = levelID;
            level.Stars = stars;
            level.Points = points;
            return level;
        }

        public void Init(string str)
        {
            Init(JSONObject.Parse(str));
        }

        /// <summary>
        /// Only keys present in the object overwrite fields, and JSON numbers are truncated to int.
        /// A missing key keeps the current value, so Init can layer partial data onto an existing
        /// object.
        /// </summary>
        public void Init(JSONObject obj)
        {
            if (obj.ContainsKey("level"))
                LevelID = obj.GetString("level");
            if (obj.ContainsKey("stars"))
                Stars = (int)obj.GetNumber("stars");
            if (obj.ContainsKey("points"))
                Points = (int)obj.GetNumber("points");
            if (obj.ContainsKey("attemps"))
                Attemps = (int)obj.GetNumber("attemps");
        }

        public JSONObject ToJSON()
        {
            var obj = new JSONObject();

            obj.Add("level", LevelID);
            obj.Add("stars", Stars); //0..3
            obj.Add("points", Points); //0..inf
            obj.Add("attemps", Attemps); //0..inf
            return obj;
        }

        public override string ToString()
        {
            return ToJSON().ToString();
        }

        public override bool Equals(object obj)
        {
            var other = obj as LevelProgress;
            if (other == null)
            {
                return false;
            }

            return Equals(other);
        }

        protected bool Equals(LevelProgress other)
        {
            // Compares the raw _oldStars, so an unset OldStars (-1) differs from one explicitly
            // set to the same visible value.
            return (_stars == other._stars &&
                _points == other._points &&
                string.Equals(LevelID, other.LevelID) &&
                _attemps == other._attemps &&
                _oldStars == other._oldStars
                   );
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // _oldStars is left out of the hash, but objects that Equals matches still hash
                // alike because every hashed field is also compared there.
                var hashCode = _stars;
                hashCode = (hashCode * 397) ^ _points;
                hashCode = (hashCode * 397) ^ _attemps;
                hashCode = (hashCode * 397) ^ (LevelID == null ? 0 : LevelID.GetHashCode());
                return hashCode;
            }
        }

        public ILevelProgress Clone()
        {
            // Copies ID, stars, points and OldStars; the clone's Attemps stays at its default of
            // 0.
            LevelProgress result = LevelProgress.Create(LevelID, Stars, Points);
            result.OldStars = OldStars;
            return result;
        }

        public void Merge(ILevelProgress progress)
        {
            // Each field independently takes the larger value, and each raise of Stars, Points or
            // Attemps fires Change. For example, 2 stars and 500 points merged with 3 stars and
            // 400 points gives 3 stars and 500 points. A result with a different LevelID changes
            // nothing.
            if (LevelID == progress.LevelID)
            {
                if (Stars < progress.Stars)
                    Stars = progress.Stars;

                if (Points < progress.Points)
                    Points = progress.Points;

                if (Attemps < progress.Attemps)
                    Attemps = progress.Attemps;

                if (OldStars < progress.OldStars)
                    OldStars = progress.OldStars;
            }
        }

        public IHighScoreResult ToHighScoreResult(Users.User user)
        {
            return new HighScoreResult(1, Points, user);
        }

        private int GetLevelNumber(string id)
        {
            // Expects an ID like "Level 12" and takes the second space-separated token, giving 12
            // here. "Level" alone, or a non-numeric second token, yields -1.
            var separetedId = id.Split(' ');
            if (separetedId.Length < 2)
                return -1;
            var levelNumberPart = separetedId[1];
            int level;
            if (int.TryParse(levelNumberPart, out level))
            {
                return level;
            }
            return -1;
        }

        public void ResetOldStars()
        {
            OldStars = Stars;
        }

        private int _attemps;
        private int _stars = -1;
        private int _LevelNumber = -1;
        private string _LevelID = string.Empty;
        private int _oldStars = -1;
        private int _points = -1;
        private static bool _enableLog = false;
        private static Melteria.Logger.Logic.LogProvider.CustomLogProvider _logger;

	    public LevelProgress()
	    {
            // Each new instance refreshes the shared static logger that Parse uses.
            _logger = BubbleBirds5.Logger.LoggerController.Instance.Logger;
	    }
    }
}
