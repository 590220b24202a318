/*
 * Bonus-level record read from a JSON object, where each field keeps its default when its key is
 * missing.
 */
using Boomlagoon.JSON;
using UnityEngine;

namespace BubbleBirds5.BonusLocation.Model
{
    public class BonusLevelData
    {
        private const string KEY_LEVEL = "Level";
        private const string KEY_NUMBER_FLOWER = "Flower";
        public readonly int LevelNumber;
        public readonly string LevelId = string.Empty;
        public readonly int NumberFlower = 1;
        public BonusLevelData()
        {
            
        }

        public BonusLevelData(JSONObject obj)
        {
            if (obj.ContainsKey(KEY_LEVEL))
            {
                // The cast drops any fractional part of the parsed number.
                LevelNumber = (int)obj.GetNumber(KEY_LEVEL);
                // For example, a Level value of 7 gives the id "Level 7". Without the key,
                // LevelNumber stays 0 and LevelId stays empty.
                LevelId = $"Level {LevelNumber}";
            }
            if (obj.ContainsKey(KEY_NUMBER_FLOWER))
            {
                NumberFlower = (int)obj.GetNumber(KEY_NUMBER_FLOWER);
            }
        }
    }
}
