using System.Collections.Generic;

namespace Assets.Scripts.QuestSystem.View
{
    /// <summary>
    /// Содержит информацию об уровне (ЛевелАйди, номер левела в локе, список спрайтов объектива, который нужно отобразить на кнопке)
    /// </summary>
    public class LevelObjectiveInfo
    {
        /// <summary>
        /// Built by the shown code only through its constructor or Create; the sprite list is
        /// stored by reference, not copied.
        /// </summary>
        public string LevelID;
        public int LevelNumber;
        public List<string> ObjectiveHintSprites;

        public LevelObjectiveInfo(string levelID, int levelNumber, List<string> objectiveHintSprites)
        {
            LevelID = levelID;
            LevelNumber = levelNumber;
            ObjectiveHintSprites = objectiveHintSprites;
        }

        public static LevelObjectiveInfo Create(string levelID, int levelNumber, List<string> objectiveHintSprites)
        {
            return new LevelObjectiveInfo(levelID, levelNumber, objectiveHintSprites);
        }
    }
}
