/*
 * Names the kinds of game operation an item can carry and stores that kind in a property that can
 * only be set at construction.
 */
namespace BubbleBirds5.Game
{
    public class GameQueueItem
    {
        public enum GameOperationType
        {
            BirdHit,
            BirdBlowup,
            BirdDestroy,
            LevelWin
        }

        public GameQueueItem(GameOperationType currentType)
        {
            CurrentType = currentType;
        }

        public GameOperationType CurrentType
        {
            get;
            private set;
        }
    }
}
