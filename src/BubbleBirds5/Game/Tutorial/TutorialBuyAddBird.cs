/*
 * Tutorial for buying an extra bird. It may start only while the player has at least as many coins
 * as the extra-bird purchase costs, and the base class keeps its completion in the profile. Once
 * running, it watches window state changes and shows its UI when the extra-bird view has finished
 * showing. While its UI is shown, the game UI is blocked through the shared IsBlockedUI flag, and
 * deactivation lifts that block again.
 */
using CalveVel.Helpers.Singleton;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.View.Game;
using ControllerShopRewardApplyController = BubbleBirds5.Controller.Shop.RewardApplyController;
using Melteria.Logger.Logic.LogProvider;
using BubbleBirds5.Logger;
using BubbleBirds5.Controller;
namespace BubbleBirds5.Game.Tutorial
{
    public class TutorialBuyAddBird : GameTutorialBase
    {
        private CustomLogProvider _logger;
        public TutorialBuyAddBird() :base()
        {
            _logger = LoggerController.Instance.Logger;
        }

        public override string IdTutorial
        {
            get
            {
                return "TutorialBuyAddBird";
            }
        }

        public override string PathForLoadUI
        {
            get
            {
                return "TutorialBuyAddBird";
            }
        }

        protected override void OnActiveTutorial()
        {
            _logger.LogFormat(this,"Tutorial OnActiveTutorial");	

            GEvents.AddListener<GlobalEvents.GE_Common.ChangeStateWindow>(OnChangeStateWindow);
            base.OnActiveTutorial();
        }

        protected override void OnDeActiveTutorial()
        {
            // Cleared on every deactivation, including completion, Reset and Destroy, so the block
            // set in OnShowTutorial does not outlive the tutorial.
            BubbleBirds5.Settings.GameplaySettings.Common.IsBlockedUI = false;
            GEvents.RemoveListener<GlobalEvents.GE_Common.ChangeStateWindow>(OnChangeStateWindow);

            base.OnDeActiveTutorial();
        }

        protected override void OnShowTutorial()
        {
            BubbleBirds5.Settings.GameplaySettings.Common.IsBlockedUI = true;
            base.OnShowTutorial();
        }
        
        /// <summary>
        /// Returns the cost shown by the extra-bird view, or 30 when that view is not available.
        /// </summary>
        private int CurrentCountCoinsForTutorial()
        {
            var viewExtraBird = UIController.Instance.Get<ExtraBirdsView>();
            if (viewExtraBird != null)
            {
                return viewExtraBird.Cost;
            }
            return 30;
        }

        private void OnChangeStateWindow(BubbleBirds5.GlobalEvents.GE_Common.ChangeStateWindow data)
        {
            _logger.LogFormat(this,"Tutorial OnChangeStateWindow data.state = {0}, data.typeWindow = {1}",data.state,data.typeWindow);	
            // Checked again on each event, so nothing is shown once the tutorial is complete or
            // the player no longer has enough coins.
            if (IsCanStart)
            {
                if (data.state == CalveVel.View.Popups.StateWindow.AfterShow && data.typeWindow == typeof(ExtraBirdsView))
                {
                    ShowTutorial();
                }
            }
        }

        public override bool IsMeetsConditionsStart
        {
            get
            {
                _logger.LogFormat(this,"Tutorial IsMeetsConditionsStart coins = {0}, reqCoins = {1}",PermanentSingleton<BubbleBirds5.Controller.Shop.RewardApplyController>.Instance.GetCurrentNumberReward(BubbleBirds5.Controller.Shop.TypeReward.Coins),CurrentCountCoinsForTutorial());	
                // For example, 25 coins against a view cost of 20 meets the condition; with no
                // view, the fallback of 30 makes 25 coins fail.
                return CalveVel.Helpers.Singleton.PermanentSingleton<BubbleBirds5.Controller.Shop.RewardApplyController>.Instance.GetCurrentNumberReward(BubbleBirds5.Controller.Shop.TypeReward.Coins) >= CurrentCountCoinsForTutorial();
            }
        }

        public override bool IsCanStart
        {
            get
            {
                _logger.LogFormat(this,"Tutorial IsCanStart base.IsCanStart = {0}",base.IsCanStart);	
                return base.IsCanStart;
            }
        }
    }
}
