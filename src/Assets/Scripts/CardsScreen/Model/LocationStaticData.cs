/*
 * Serializable description of a location: its original and key names, the contiguous block of
 * levels it covers, its sprite, ID, sound track and an older name. The level block starts at
 * LevelIndexStart and spans LevelsOnLocation levels. IsLevelBelongsLocation tests a level against
 * that inclusive range.
 */
using System;

namespace Assets.Scripts.CardsScreen.Model
{
    [Serializable]
    public struct LocationStaticData
    {
        public const int MAX_STARS_COUNT_ON_LOCATION = 60;

        public string NameOriginal;
        public string KeyName;
        public int LevelIndexStart;
        public int LevelsOnLocation;
        public string SpriteName;
        public int LocationID;
        public string OldLocationName;
        public string SoundTrack;

        public LocationStaticData(
            string keyName,
            string nameOriginal,
            int levelIndexStart,
            int levelsOnLocation,
            string spriteName,
            int locationID,
            string oldLocationName,
            string soundTrack)
        {
            KeyName = keyName;
            NameOriginal = nameOriginal;
            LevelIndexStart = levelIndexStart;
            LevelsOnLocation = levelsOnLocation;
            SpriteName = spriteName;
            LocationID = locationID;
            OldLocationName = oldLocationName;
            SoundTrack = soundTrack;
        }

        public int LevelIndexEnd
        {
            get
            {
                // This is the inclusive last level. A start of 21 with 20 levels gives 21 + 20 - 1
                // = 40. With zero levels the end falls one below the start, so no level belongs.
                return LevelIndexStart + LevelsOnLocation - 1;
            }
        }

        public bool IsLevelBelongsLocation(int level)
        {
            // Both ends are inclusive, so for the range 21..40 levels 21 and 40 belong and 41 does
            // not.
            bool result = level >= LevelIndexStart && level <= LevelIndexEnd;
            return result;
        }

        public override string ToString()
        {
            string result = string.Format("[LocationStaticData] NameOriginal:{0}, LevelIndexStart:{1}, LevelsOnLocation:{2}, LevelIndexEnd:{3}, LocationID:{4}, SoundTrack:{5}",
                NameOriginal, LevelIndexStart, LevelsOnLocation, LevelIndexEnd, LocationID, SoundTrack);
            return result;
        }
    }
}
