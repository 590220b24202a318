/*
 * Carries a level's number, id, stars and points after its progress changes; CompletedLevelTrigger
 * reads only LevelNumber and Stars.
 */
using Assets.Scripts.EventNotificationSystem;

namespace Assets.Scripts.TriggerSystems.EventMessage
{
    public class LevelProgressChangeMessage : EventMessageBase
    {
        public int LevelNumber;
        public string LevelID;
        public int Stars;
        public int Points;

        public LevelProgressChangeMessage(int levelNumber, string levelId, int stars, int points)
        {
            LevelNumber = levelNumber;
            LevelID = levelId;
            Stars = stars;
            Points = points;
        }
    }
}
