/*
 * Static helpers that answer end-of-game and end-of-location questions from LocationDataBase and
 * convert level numbers to and from their "Level N" IDs.
 */
using BubbleBirds5.Settings;
using I2.Loc;
using Assets.Scripts.CardsScreen.DataBase;

namespace Assets.Scripts.CardsScreen.DataBase
{
    public static class LocationDBInfoProvider
    {
        const string LEVEL_ID_FORMAT = "Level {0}";

        /// <summary>
        /// True only for the last level of the last location.
        /// </summary>
        public static bool IsEndOfTheGame(int level)
        {
            var lastLocationStaticData = LocationDataBase.Instance.LastLocations();
            var isLastLevel = lastLocationStaticData.LevelIndexEnd == level;

            return isLastLevel;
        }

        public static bool IsEndOfLocation(int level)
        {
            var currentLocation = LocationDataBase.Instance.GetLocationStaticDataByLevel(level);
            var isEnd = currentLocation.LevelIndexEnd == level;

            return isEnd;
        }

        /// <summary>
        /// Takes the token after the first space: "Level 12" gives 12 and "Level x" gives -1, while
        /// a string with no space throws.
        /// </summary>
        public static int LevelIdToNumber(this string levelID)
        {
            var number = levelID.Split(' ');

            int result;
            if(int.TryParse(number[1], out result))
            {
                return result;
            } 
            return -1;
        }

        /// <summary>
        /// Inverse of LevelIdToNumber: 12 gives "Level 12".
        /// </summary>
        public static string LevelNumberToID(this int levelNumber)
        {
            var levelId = string.Format(LEVEL_ID_FORMAT, levelNumber);

            return levelId;
        }
    }
}
