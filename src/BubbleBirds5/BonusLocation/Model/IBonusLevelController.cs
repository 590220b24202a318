/*
 * Gives the current and next bonus level data, a lookup by level order, the current index and its
 * progress, plus a hook for completing a level.
 */
using CalveVel.Profile.Progress;

namespace BubbleBirds5.BonusLocation.Model
{
    public interface IBonusLevelController
    {
        #region Params

        BonuseLevelData CurrentLevel { get; }
        BonuseLevelData NextLevel { get; }
        BonuseLevelData GetLevelDataByOrder(int levelOrder);
        int CurrentLevelIndex { get; }

        ILevelProgress GetCurrentLevelProgress();

        #endregion

        void OnCompleteLevel();
    }
}
