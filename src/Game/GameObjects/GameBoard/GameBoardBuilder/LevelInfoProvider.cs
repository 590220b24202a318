/*
 * Supplies the difficulty controller with level numbers from game singletons: the last level from
 * the current profile's progress, and the current level from the level controller.
 */
using BubbleBirds5.Controller;
using CalveVel.Helpers.Singleton;

namespace Game.GameObjects.GameBoard.GameBoardBuilder
{
    /// <inheritdoc />
    public class LevelInfoProvider : ILevelInfoProvider
    {
        /// <inheritdoc />
        public int GetLastLevelNumber()
        {
            return PermanentSingleton<ProfileController>.Instance.Current.GetProgress().GetLastLevelProgress().LevelNumber;
        }

        /// <inheritdoc />
        public int GetCurrentLevelNumber()
        {
            return PermanentSingleton<LevelController>.Instance.CurrentLevel.LevelNumber;
        }
    }
}
