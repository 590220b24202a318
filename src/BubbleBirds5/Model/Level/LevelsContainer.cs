/*
 * Holds level file data keyed by level ID strings of the form "Level N" and moves it to and from
 * JSON. A container comes from Default, Parse or Merge. Default makes one fresh normal level per
 * counted level. Merge lays one container over another. Lookups go either straight by ID or by
 * number, formatting "Level N" first. The next and previous helpers either step that number by one
 * or walk Items in its enumeration order. An entry may be null, standing for a level whose data
 * could not be read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Boomlagoon.JSON;

namespace BubbleBirds5.Model.Level
{
    public class LevelsContainer
    {
        /// <summary>
        /// Shared by every number-based lookup; number 12 formats as "Level 12".
        /// </summary>
        private const string LEVEL_ID_FORMAT = "Level {0}";

        /// <summary>
        /// Private, so instances come only from Default, Empty, Parse and Merge, each starting with
        /// an empty Items.
        /// </summary>
        private LevelsContainer()
        {
            Items = new Dictionary<string, LevelFileData >();
        }

        /// <summary>
        /// Builds a new container on each get, with IDs numbered from 1, so a total of 3 gives
        /// "Level 1", "Level 2" and "Level 3".
        /// </summary>
        public static LevelsContainer Default
        {
            get
            {
                int totalLevels = Assets.Scripts.CardsScreen.DataBase.LocationDataBase.Instance.TotalLevels();
                LevelsContainer container = new LevelsContainer();
                for (int i = 0; i < totalLevels; i++)
                {
                    container.Items.Add(string.Format( LEVEL_ID_FORMAT, i +1), new LevelFileData(Level.Create(LevelType.Normal, 
                            LevelGoal.Cages)));
                }
                
                return container;
            }
        }

        /// <summary>
        /// Returns a new, empty container on each get, so callers can fill it without affecting any
        /// other container.
        /// </summary>
        public static LevelsContainer Empty
        {
            get
            {
                LevelsContainer lc = new LevelsContainer();

                return lc;

            }
        }

        public static LevelsContainer Parse(string str)
        {
            return Parse(JSONObject.Parse(str));
        }

        /// <summary>
        /// Reads each top-level key as a level ID. A null value, or one whose LevelFileData.Parse
        /// throws, still gets its key with a null entry, so the key set matches the JSON even when
        /// some levels cannot be read.
        /// </summary>
        public  static LevelsContainer Parse(JSONObject obj)
        {
            LevelsContainer container = new LevelsContainer();
            foreach (KeyValuePair< string, JSONValue> pair in obj)
            {
                if (pair.Value != null)
                {
                    try
                    {
                        LevelFileData levelFileData = LevelFileData.Parse(pair.Value.Obj);
                        container.Items.Add(pair.Key, levelFileData);

                    }catch(Exception)
                    {
                        container.Items.Add(pair.Key, null);
                    }
                }else
                {
                    container.Items.Add(pair.Key, null);
                }
            }

            return container;
        }
        
        /// <summary>
        /// Builds a new container from clones: entries from container1 first, then entries from
        /// container2, which replace any with the same key. Either argument may be null, and null
        /// entries stay null rather than being cloned. Example: {L1:a, L2:b} merged with {L2:c}
        /// gives clones {L1:a, L2:c}.
        /// </summary>
        public static LevelsContainer Merge(LevelsContainer container1, LevelsContainer container2 )
        {
            LevelsContainer result = LevelsContainer.Empty;

            if(container1 != null)
            {
                foreach(var kvp in container1.Items)
                {
                    result.Items.Add(kvp.Key, kvp.Value == null ? null: kvp.Value.Clone());
                }
            }

            if(container2 != null)
            {
                foreach(var kvp in container2.Items)
                {
                    if(result.Items.ContainsKey(kvp.Key))
                    {
                        result.Items[kvp.Key] = kvp.Value == null ? null: kvp.Value.Clone();
                    }else
                    {
                        result.Items.Add(kvp.Key, kvp.Value == null ? null : kvp.Value.Clone());
                    }
                }
            }


            return result;
        }

        public Dictionary<string, LevelFileData> Items { get; private set; }

        /// <summary>
        /// Returns the pair enumerated right after levelID; throws ArgumentException both when
        /// levelID is absent and when it is the last key.
        /// </summary>
        public KeyValuePair< string, LevelFileData> GetNextLevel( string levelID)
        {
            bool foundCurrent = false;
            foreach(var pair in Items)
            {
                if(foundCurrent)
                {
                    return pair;
                }
                if(pair.Key == levelID)
                {
                    foundCurrent = true;
                }
            }

            throw new ArgumentException(string.Format("Level {0} not found!", levelID));
        }

        /// <summary>
        /// Returns null at the end of the game or for a negative number; otherwise it returns the
        /// entry for the following level, so 4 looks up "Level 5". It also returns null when that
        /// key is missing or its entry is null.
        /// </summary>
        public LevelFileData GetNextFileData(int levelNumber)
        {
            if(Assets.Scripts.CardsScreen.DataBase.LocationDBInfoProvider.IsEndOfTheGame(levelNumber))
            {
                return null;
            }
            else if (levelNumber < 0)
            {
                return null;
            }
            int nextLevelNumber = levelNumber + 1;

            string levelID = string.Format(LEVEL_ID_FORMAT, nextLevelNumber);
            LevelFileData nextFileData;

            if (Items.TryGetValue(levelID, out nextFileData))
            {
                return nextFileData;
            }

            return null;
        }

        /// <summary>
        /// Converts the ID to a number through LevelIdToNumber, then defers to the number overload,
        /// so the same end-of-game and negative checks apply.
        /// </summary>
        public LevelFileData GetNextFileData( string levelID)
        {
            int number = Assets.Scripts.CardsScreen.DataBase.LocationDBInfoProvider.LevelIdToNumber(levelID);
            return GetNextFileData(number);
        }

        /// <summary>
        /// Returns null both for a missing key and for a key stored with a null entry, so callers
        /// cannot tell these apart.
        /// </summary>
        public LevelFileData GetLevelFileData(int levelNumber)
        {
            string levelID = string.Format(LEVEL_ID_FORMAT, levelNumber);
            LevelFileData fileData;
            if (Items.TryGetValue(levelID, out fileData))
            {
                return fileData;
            }

            return null;
        }

        public LevelFileData GetLevelFileData(string levelID)
        {
            LevelFileData fileData;
            if(Items.TryGetValue(levelID, out fileData))
            {
                return fileData;
            }
            
            return null;
        }

        /// <summary>
        /// Levels start at 1, so numbers below 2 have no predecessor; 3 looks up "Level 2".
        /// </summary>
        public LevelFileData GetPreviousFileData( int levelNumber)
        {
            if(levelNumber < 2)
            {
                return null;
            }

            int prevLevelNumber = levelNumber - 1;

            string levelID = string.Format(LEVEL_ID_FORMAT, prevLevelNumber);
            LevelFileData prevFileData;

            if(Items.TryGetValue(levelID, out prevFileData))
            {
                return prevFileData;
            }

            return null;
        }
        public LevelFileData GetPreviousFileData(string levelID)
        {
            int number = Assets.Scripts.CardsScreen.DataBase.LocationDBInfoProvider.LevelIdToNumber(levelID);

            return GetPreviousFileData(number);
        }

        /// <summary>
        /// Walks Items until levelID, remembering the pair seen just before it. Because the walk
        /// starts from First(), the first key returns itself. An empty container throws
        /// InvalidOperationException from First() before any search.
        /// </summary>
        public KeyValuePair<string, LevelFileData> GetPreviousLevel(string levelID)
        {
            bool foundCurrent = false;


            var prevPair = this.Items.First();

            foreach(var pair in Items)
            {
                if(pair.Key == levelID)
                {
                    foundCurrent = true;
                    break;
                }
                prevPair = pair;
            }

            if(foundCurrent)
            {
                return prevPair;
            }
            throw new ArgumentException(string.Format("Level {0} not found!", levelID));
        }

        /// <summary>
        /// Scans the pairs instead of using TryGetValue so that the key-value pair itself is
        /// returned; throws ArgumentException when absent.
        /// </summary>
        public KeyValuePair<string, LevelFileData> GetLevel(string levelID)
        {
            foreach(var pair in Items)
            {
                if(pair.Key == levelID)
                {
                    return pair;
                }
            }

            throw new ArgumentException(string.Format("Level {0} not found!", levelID));
        }

        public override string ToString()
        {
            return ToJSON().ToString();
        }

        /// <summary>
        /// Null entries are written as empty objects, so every key survives a round trip through
        /// Parse.
        /// </summary>
        public JSONObject ToJSON()
        {
            JSONObject jsonObject = new JSONObject();
            foreach(var pair in Items)
            {
                jsonObject.Add(pair.Key,pair.Value == null ? new JSONObject() : pair.Value.ToJSON());
            }

            return jsonObject;
        }
    }
}
