/*
 * Drives level progress in the bonus location. Base progress behavior is adapted so that the
 * level, its progress and its attempts come from the bonus level controller. Each round start
 * costs one energy and a win gives one back, so only losses use energy up. Round results are
 * passed to the location's progress. Exit to the map is requested while a reward is available
 * there.
 */
using Analytics.DataProvider;
using BubbleBirds5.BonusLocation.Logic;
using BubbleBirds5.BonusLocation.Model;
using BubbleBirds5.Model.Level;
using BubbleBirds5.View.Game;

namespace BubbleBirds5.Controller.Game
{
    public sealed class BonuseGameProgressController : GameProgressControllerBase
    {
        private readonly IBonusLocationController _bonusLocationController;
        private readonly IBonusLevelController _bonusLevelController;

        public BonuseGameProgressController(IBonusLocationController bonusLocationController)
        {
            _bonusLocationController = bonusLocationController;
            _bonusLevelController = _bonusLocationController.LevelProgress;
        }

        public override LevelResultData GetLevelResultData(bool success, int points, int countBuyProlongation, int countAdProlongation, int powerUpsCount)
        {
            var res = base.GetLevelResultData(success, points, countBuyProlongation, countAdProlongation, powerUpsCount);
            // Every star from the round counts as new.
            res.CountNewStars = res.Stars;
            res.LevelNumber = res.CurrentLevel.LevelNumber;
            return res;
        }

        public override bool IsNeedExitToMap()
        {
            return _bonusLocationController.Progress.IsRewardAvailable;
        }

        public override LevelFileData GetCurrentLevelData()
        {
            var id = _bonusLevelController.CurrentLevel.LevelId;
            // The level is looked up by the bonus controller's current level ID in the shared
            // level container.
            var data = _levelController.Container.GetLevel(id).Value;
            _logger.LogFormat(this, "GetCurrentLevelData id: {0} data: {1}", id, data.LevelID);
            return data;
        }

        public override CalveVel.Profile.Progress.ILevelProgress GetLevelProgress(LevelFileData fileData)
        {
            return _bonusLevelController.GetCurrentLevelProgress();
        }

        /// <summary>
        /// Example: with HardAttempts 3, a win on attempt 3 or later is hard, and a win on attempt
        /// 2 is not. A level with HardAttempts 0 or no progress record is never hard.
        /// </summary>
        public override bool IsHardLevel(bool success, Model.Level.Level currentLevel)
        {
            var res = false;
            CalveVel.Profile.Progress.ILevelProgress levelProgress = _bonusLevelController.GetCurrentLevelProgress();
            if (levelProgress != null)
            {
                res = success && currentLevel.HardAttempts > 0 && (currentLevel.HardAttempts <= levelProgress.Attemps);
            }
            return res;
        }

        public override void OnStartNewRound()
        {
            _bonusLocationController.Energy.RemoveEnergy(1);
            _bonusLocationController.Progress.OnStartRound();
        }

        public override void OnEndRound(LevelResultData levelResult)
        {
            if (levelResult.Success)
            {
                _bonusLocationController.Energy.AddEnergy(1);
            }
            _bonusLocationController.Progress.OnEndRound(levelResult.Success);
        }

        public override void OnExitOrRestartLevel()
        {
            //Пусто
        }

        public override ResultView.StateWinView GetStateWin(int scores)
        {
            // The score is ignored here; a win always shows as a new score.
            return ResultView.StateWinView.NewScore;
        }

        public override bool ShowNextLevel(bool isSuccess)
        {
            return isSuccess;
        }

        /// <summary>
        /// Reports a win to the location progress without the energy refund that OnEndRound gives.
        /// </summary>
        public override void ForceCompleteCurrentLevel()
        {
            _bonusLocationController.Progress.OnEndRound(true);
        }
    }
}
