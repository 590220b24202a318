/*
 * Describes one bonus level built from a JSON entry, with its running order in the level sequence
 * and the number shown to the player.
 */
using Boomlagoon.JSON;

namespace BubbleBirds5.BonusLocation.Model
{
    public class BonuseLevelData
    {
        public string LevelId = string.Empty;
        public int LevelNumber;
        public int NumberFlower = 1;
        private int _uiLevelNumber;
        private int _levelOrder;

        private const string KEY_LEVEL = "Level";
        private const string KEY_NUMBER_FLOWER = "Flower";

        public BonuseLevelData()
        { }

        public BonuseLevelData(JSONObject obj, int order, int uiNumber)
        {
            _uiLevelNumber = uiNumber;
            _levelOrder = order;

            // Missing keys keep the defaults of empty LevelId, LevelNumber 0 and NumberFlower 1;
            // numbers are cast to int, so a Level of 12.7 gives LevelNumber 12.
            if (obj.ContainsKey(KEY_LEVEL))
            {
                LevelNumber = (int)obj.GetNumber(KEY_LEVEL);
                LevelId = string.Format("Level {0}", LevelNumber);
            }

            if (obj.ContainsKey(KEY_NUMBER_FLOWER))
            {
                NumberFlower = (int)obj.GetNumber(KEY_NUMBER_FLOWER);
            }
        }

        public int LevelOrder
        {
            get { return _levelOrder; }
        }

        public int UILevelNumber
        {
            get { return _uiLevelNumber; }
        }

        public string LevelName
        {
            // Uses UILevelNumber, not LevelNumber, so the shown number follows the profile's start
            // order.
            get { return string.Format("{0} {1}", I2.Loc.ScriptLocalization.Get("Common/Level"), UILevelNumber); }
        }
    }
}
