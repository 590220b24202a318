/*
 * Debug button, available only in the game scene, that runs the end-of-round reward flow as if the
 * level were won with a set star count, then hides the panel.
 */
using Analytics.DataProvider;
using BubbleBirds5.Collections.Logic;
using BubbleBirds5.Collections.Logic.Game;
using BubbleBirds5.Controller.Shop;
using CalveVel.Application;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using Melteria.ITPanel.Logic;

namespace Melteria.ITPanel.Logic
{
    public class ITEndRoundAward : ITButton
    {
        private RewardEndRoundManager _rewardManager;
        
        private int _countStars = 1;

        public ITEndRoundAward(string label, int countStars)
        {
            Label = string.Format("{0}: {1}", label, countStars);
            _countStars = countStars;
            _rewardManager = new RewardEndRoundManager(
                PermanentSingleton<CollectionsController>.Instance, PermanentSingleton<RewardApplyController>.Instance);
        }

        public override bool IsAvaliable =>
            PermanentSingleton<NavigationManager>.Instance.CurrentTypeScene == TypeScenes.game;

        /// <summary>
        /// The guard is static and so shared by all instances: any click is ignored until the
        /// reward manager calls back.
        /// </summary>
        private static bool _isStartAward;

        protected override void OnClick()
        {
            if (_isStartAward)
                return;

            _isStartAward = true;

            // New stars and total stars both equal the configured count; for example, 3 gives
            // CountNewStars 3 and Stars 3.
            LevelResultData payload = new LevelResultData()
            {
                CountNewStars = _countStars,
                Stars = _countStars,
                Success = true,
            };
            _rewardManager.TryGiveReward(payload, () => _isStartAward = false);
            HideGroupView();
        }
    }
}
