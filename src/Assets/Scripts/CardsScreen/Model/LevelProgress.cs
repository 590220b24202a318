/*
 * A plain value record pairing a level number with its star count and LocationState. Create is a
 * static factory that passes its arguments to the constructor unchanged.
 */
using Assets.Scripts.CardsScreen.Model;

namespace Assets.Scripts.CardsScreen.Model
{
    public struct LevelProgress
    {
        public int LevelNumber;
        public int StarsCount;
        public LocationState State;

        public LevelProgress (int levelNumber, int starsCount, LocationState state)
        {
            LevelNumber = levelNumber;
            StarsCount = starsCount;
            State = state;
        }

        public static LevelProgress Create (int levelNumber, int starsCount, LocationState state)
        {
            return new LevelProgress(levelNumber, starsCount, state);
        }
    }
}
