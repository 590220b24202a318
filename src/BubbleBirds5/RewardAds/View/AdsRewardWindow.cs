/*
 * Runs the lucky box window. On pre-show it draws the reward, shuffles and fills the reward table,
 * and switches to the lottery music; after showing, it reports a PlayLuckyBox event and logs the
 * visit. Table callbacks then move the state from pre-show to choosing to after-choose. When the
 * reveal animation ends, the window reports GetReward so RewardsAdsController pays the reward,
 * then logs currency analytics and hides. Hiding unsubscribes the table callbacks, tells the show
 * queue this window is done and restores the music captured before showing.
 */
using BubbleBirds5.Controller;
using BubbleBirds5.Settings;
using UnityEngine;
using Assets.Scripts.View.Window;
using CalveVel.Helpers.Singleton;
using CalveVel.View;
using static BubbleBirds5.Controller.Map.MapController;
using BubbleBirds5.Controller.Map;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.Energy.Logic;
using BubbleBirds5.Queue;
using static CalveVel.Analitycs.EventConsts.CurrencyBalanceEvent;
using Analytics;
using UnityEngine.SceneManagement;
using BubbleBirds5.RewardAds.Model;
using BubbleBirds5.RewardAds.Controller;
using BubbleBirds5.GlobalEvents;

namespace BubbleBirds5.RewardAds.View
{
    public class AdsRewardWindow : BaseWindow<AdsRewardWindow.ShowParameters>
    {

        #region Serializable fields
        [SerializeField]
        UIEventTrigger tapOnBack;
        [SerializeField]
        UITableAdsReward _tableRewards;
        [SerializeField]
        UILabel lbHint;
        #endregion

        #region Internal fields
        private AudioClip _mapMusic;

        #endregion
        #region Init
        public override void OnInit()
        {
            tapOnBack.onClick.Add(new EventDelegate(OnClickBack));
            
            
            // Fills the table at init with whatever template is current; pre-show fills it again
            // after a fresh draw.
            _tableRewards.SetDataReward(RewardsAdsController.Instance.AllRewardAds);
            base.OnInit();
        }
        #endregion

        #region private methods
        protected override void OnPreShowWindow(ShowParameters data)
        {
            // The draw happens before the table is filled, so AllRewardAds reflects the template
            // GenerateReward has just refreshed.
            RewardsAdsController.Instance.GenerateReward();
            // Subscribed on every pre-show and removed in OnBeforeHide, which keeps one
            // subscription per showing.
            _tableRewards.onEndPreShow += OnEndPreShow;
            _tableRewards.onChoosedReward += OnChoosedReward;
            _tableRewards.onEndAnimShowReward += OnEndShowReward;

            _tableRewards.RandomMixBtn();
            lbHint.text = string.Empty;
            _tableRewards.SetDataReward(RewardsAdsController.Instance.AllRewardAds);
            _tableRewards.SetStateAllRewards(StateAdsReward.none);

            // Captured before switching tracks so OnBeforeHide can put the previous music back.
            _mapMusic = AudioManager.Instance.GetActiveClip();
            AudioManager.Instance.PlayMusic(AudioManager.ClipType.LotteryBackground);
            AudioManager.Instance.PlayEffect(AudioManager.ClipType.ShowWindow);
            
            base.OnPreShowWindow(data);
        }
        protected override void OnAfterShowWindow(ShowParameters data)
        {
            _tableRewards.SetStateAllRewards(StateAdsReward.preShowReward);
            GlobalEvents.GE_Challenges.PlayLuckyBox playLuckyBox = new GlobalEvents.GE_Challenges.PlayLuckyBox();
            // Null parameters count as a box that is not free.
            playLuckyBox.isFree = data != null ? data.isFree : false;
            GEvents.Report(playLuckyBox);
            base.OnAfterShowWindow(data);
            global::Controller.AnalyticsController.Instance.LogRandomboxVisit();
        }
        protected override void OnBeforeHide()
        {
            _tableRewards.onEndPreShow -= OnEndPreShow;
            _tableRewards.onChoosedReward -= OnChoosedReward;
            _tableRewards.onEndAnimShowReward -= OnEndShowReward;
            base.OnBeforeHide();
            // The queue entry is identified by the window's type name string.
            ShowQueueController.Instance.CompletedItem(this.GetType().ToString());
            AudioManager.Instance.PlayMusic(_mapMusic);
        }
        private void OnEndPreShow()
        {
            lbHint.text = I2.Loc.ScriptLocalization.Get("CommonView/LuckyBox_TapOnBox");
            _tableRewards.SetStateAllRewards(StateAdsReward.shooseReward);

            _tableRewards.RandomMixBtn();
            _tableRewards.SetDataReward(RewardsAdsController.Instance.AllRewardAds);
        }

        private void OnChoosedReward()
        {
            lbHint.text = string.Empty;

            _tableRewards.SetStateAllRewards(StateAdsReward.afterChooseReward);
        }

        private void OnEndShowReward(DataItemRewardAds reward)
        {
            // Unsubscribed first, so a later invocation of the table event does not reach this
            // handler again.
            _tableRewards.onEndAnimShowReward -= OnEndShowReward;
            int currentSpendEnergy = EnergyController.Instance.AnalyticsEnergy;
            // Balance and energy are read before the GetReward event is reported.
            float currentBalance = ProfileController.Instance.Current.Currency.GetCurrency("goldCoins").Value;

            GlobalEvents.GE_AdsReward.GetReward getReward = new GlobalEvents.GE_AdsReward.GetReward();
            getReward.reward = reward;
            GEvents.Report(getReward);

            if (reward.type == TypeReward.Coins || 
                reward.type == TypeReward.PermanentLives)
            {
                // Coins are logged as soft currency and PermanentLives as hard; other reward types
                // log no currency event.
                var currencyType = reward.type == TypeReward.Coins ? CurrencyType.soft : CurrencyType.hard;
                Analytics.AnalyticEventLogger.LogCurrencyBalanceEvent(currencyType,
                    BalanceType.income, SourceType.rewarded_ad, (int)currentBalance, currentSpendEnergy);
            }

            Hide(true);

        }

        private void OnClickBack()
        {
            // Back taps only skip an animation step in the pre-show and after-choose states; in
            // the choosing or none state they do nothing here.
            switch (_tableRewards.StateTable)
            {
                case StateAdsReward.preShowReward:
                case StateAdsReward.afterChooseReward:
                    _tableRewards.SkipStep();
                    break;
            }


        }

        private void InstanceOnKeyUp(KeyCode keyCode)
        {
        }
        private void OnEnable()
        {
            UIEventManager.Instance.AddAction(UIEventManager.ActionId.KeyUp, InstanceOnKeyUp);
        }

        private void OnDisable()
        {
            // Removal is skipped when GetInstance returns null.
            if (UIEventManager.GetInstance() != null)
            {
                UIEventManager.Instance.RemoveAction(UIEventManager.ActionId.KeyUp, InstanceOnKeyUp);
            }
        }

        #endregion

        public class ShowParameters : DefaultWindowParam
        {
            /// <summary>
            /// Read in OnAfterShowWindow for the PlayLuckyBox event.
            /// </summary>
            public bool isFree;
        }
    }
}
