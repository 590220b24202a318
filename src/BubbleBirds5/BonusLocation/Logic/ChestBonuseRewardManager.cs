/*
 * Offers the current chest's reward once progress has reached it. It opens the chest reward
 * window, and when the player takes the award it hides all windows, grants the reward and then
 * runs the stored completion. With no reward available, the completion runs at once.
 */
using System;
using BubbleBirds5.BonusLocation.View;

namespace BubbleBirds5.BonusLocation.Logic
{
    public class ChestBonuseRewardManager
    {
        private IBonusProgressController _bonusProgress;
        private IWindowController _windowController;
        private IBonusViewController _bonuseViewController;
        private Action _onComplete;

        public ChestBonuseRewardManager(IBonusProgressController bonusProgress, IWindowController windowController, IBonusViewController bonuseViewController)
        {
            _bonusProgress = bonusProgress;
            _windowController = windowController;
            _bonuseViewController = bonuseViewController;
        }

        public void TryGiveAward(Action onComplete)
        {
            // Stored because completion may come later, after the window is used and the reward
            // animation ends.
            _onComplete = onComplete;

            if (_bonusProgress.IsRewardAvailable)
            {
                _windowController.Show<ChestRewardView>(new ChestRewardView.ChestRewardParams
                {
                    showOrder = 5,
                    BonusProgress = _bonusProgress,
                    OnGetAward = GiveAward
                });
            } else if (_onComplete != null)
            {
                _onComplete();
            }
        }

        private void GiveAward()
        {
            _windowController.HideAll();
            // Completion comes through OnEndGiveReward after the reward apply animation, or at
            // once if no reward remains.
            _bonusProgress.GiveChestReward(OnEndGiveReward);
        }
		
		private void OnEndGiveReward()
        {
            if (_onComplete != null)
            {
                _onComplete();
            }
        }
    }
}
