/*
 * Runs the extra-birds popup, which sells extra moves for gold coins or grants them for a rewarded
 * video. Show looks up a game purchase whose name depends on the offer state, reads its cost, move
 * count and power-up count, then opens the view once the ad button state is known. The view's
 * close, buy and free buttons are handled here, and each result goes back through the stored
 * callback and, for granted moves, an ExtraMoves event. Init must run first, since it creates the
 * offer that Show, the ad check and Dispose read.
 */
using BubbleBirds5.ABTest;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.Game;
using BubbleBirds5.Game.Tutorial;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Game;
using BubbleBirds5.LocalData;
using BubbleBirds5.RewardVideo.Controller;
using BubbleBirds5.Settings;
using BubbleBirds5.View.Game;
using BubbleBirds5.View.Helpers;
using CodeStage.AntiCheat.ObscuredTypes;
using Controller;
using Model.Rewards;
using System;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.Time;
using CalveVel.Model.GamePurchases;
using CalveVel.Model.Rewards;
using CalveVel.Model.Shop;
using Time = CalveVel.Helpers.Time.TimeManager;

namespace BubbleBirds5.Controller.Game
{
    public class ExtraBirdsController : Singleton<ExtraBirdsController>
    {
        private const int EXSTRA_BIRDS_COST = 20;

        // ==========================================
        // PUBLIC
        // ==========================================

        public ExtraBirdsView View 
        {
            get { return _extraBirdsView; }
            // Handlers are removed from the old view before the swap, so it stops calling this
            // controller, and assigning the same view twice does not subscribe twice.
            set
            {
                RemoveHandlers();
                _extraBirdsView = value;
                SetHandlers();
            }
        }

        /// <summary>
        /// Set to true after a coin purchase; nothing here sets it back.
        /// </summary>
        public bool BuyExtraBalls { get; private set; }

        // ==========================================
        // PRIVATE
        // ==========================================

        [SerializeField]
        private ExtraBirdsView _extraBirdsView;

        /// <summary>
        /// Receives whether moves were granted and a count taken from the view or the ad
        /// parameters.
        /// </summary>
        private Action<bool, int> _callback;
        /// <summary>
        /// Kept so the popup can be reopened with the same source after the shop closes.
        /// </summary>
        private string _source = string.Empty;
        /// <summary>
        /// Filled by Show and read by the buy handler, so a purchase needs a prior Show.
        /// </summary>
        private IGamePurchase _purchaseExtraBird;

        private IExtraBirdsOffer _extraBirdsOffer;

        // ==========================================
        // PUBLIC
        // ==========================================

        public override void Init()
        {
            base.Init();

            // The live variant, driven by energy, is the one always created here.
            _extraBirdsOffer = new ExtraBirdsOfferLive();
            _extraBirdsOffer.OnInit();

            SetHandlers();
        }

        public void Show(Action<bool, int> callback = null, string source = null)
        {
            _source = source;
            // Fallback values, used when the purchase lookup below throws.
            int movesCount = 5;
            PowerUpReward powerUpReward = null;
            int moneyCount = EXSTRA_BIRDS_COST;
            try
            {
                string namePackage = GetNamePurchaseBird();
                _purchaseExtraBird = GamePurchasesManager.Instance.CurrentContainer.GetItem(namePackage);
                // A non-combo reward throws here and is caught, so the cost stays 20 even when the
                // item exists, since the cost is read after the casts.
                ComboReward reward = (ComboReward)_purchaseExtraBird.Reward;
                ExtraBallsReward extraBallsReward = reward.GetReward<ExtraBallsReward>();
                powerUpReward = (PowerUpReward)reward.GetReward<PowerUpReward>();
                
                moneyCount = (int)_purchaseExtraBird.Cost.Value;
                // Without an extra-balls part, the default of 5 moves is kept.
                if (extraBallsReward != null) {
                    movesCount = extraBallsReward.Count;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            // A missing power-up reward shows as zero bombs.
            Show(moneyCount, movesCount, powerUpReward == null ? 0 : powerUpReward.Count, callback, source);
        }

        public override void Dispose()
        {
            RemoveHandlers();
            
            _extraBirdsOffer.OnDestroy();

            base.Dispose();
        }

        // ==========================================
        // PRIVATE
        // ==========================================

        private void Show(int cost, int numberMoves, int numberBomb, Action<bool, int> callback = null, string source = "")
        {
            // The callback is stored even without a view; in that case it is invoked at once with
            // (false, 0).
            _callback = callback;
            if (View != null)
            {
                AnalyticsController.Instance.LogStoreOpened("ExtraBirds", source, "soft");
                // The view opens inside this callback, which may run later, once the ad state has
                // been reported.
                CheckAdsButtonEnabled((bool showAdsBtn) =>
                {
                    View.Show(cost, numberMoves, numberBomb, showAdsBtn);
                });
            }
            else
            {
                _callback?.Invoke(false, 0);
            }
        }

        /// <summary>
        /// While the offer is active, a different purchase item is sold.
        /// </summary>
        private string GetNamePurchaseBird() => _extraBirdsOffer.IsActive 
            ? "extraBirdsOffer" 
            : "extraBirds";

        private void SetExtraBirdsUsageDay()
        {
            // Stores a day index, the whole days since DateTime.MinValue in server time, so every
            // moment of one day gives the same number.
            PlayerPrefs.SetInt("ExtraBirdsUsageDay", (int)Time.Instance.LocalizeSeverTime.Subtract(DateTime.MinValue).TotalDays);
        }

        /// <summary>
        /// Debug panel: moves the stored usage day one day back, so the ad button is offered again.
        /// </summary>
        public void TestDay()
        {
            PlayerPrefs.SetInt("ExtraBirdsUsageDay", PlayerPrefs.GetInt("ExtraBirdsUsageDay") - 1);
        }

        /// <summary>
        /// Checks run in order: an active offer hides the button, then the A/B flag, the tutorial,
        /// the once-per-day limit and last the asynchronous ad readiness. Only that final check can
        /// delay onComplete.
        /// </summary>
        private void CheckAdsButtonEnabled(Action<bool> onComplete)
        {
            if (_extraBirdsOffer.IsActive)
            {
                onComplete(false);
                return;
            }

            bool isShowAdBtn = ABTestController.Parametres.IsShowBtnAdsForExtraBirds;

            if (isShowAdBtn)
            {
                // While the buy tutorial can still start, the ad button stays hidden.
                var tutor = Singleton<GameTutorialController>.Instance.GetTutorial<TutorialBuyAddBird>();
                if(tutor != null)
                    isShowAdBtn = !tutor.IsCanStart;
            }
            if (isShowAdBtn && PlayerPrefs.HasKey("ExtraBirdsUsageDay"))
            {
                // Example: a stored day of 738000 hides the button all through day 738000 and
                // shows it again on 738001; a stored day later than today also hides it.
                if ((int) Time.Instance.LocalizeSeverTime.Subtract(DateTime.MinValue).TotalDays <=
                    PlayerPrefs.GetInt("ExtraBirdsUsageDay"))
                {
                    isShowAdBtn = false;
                }
            }
            if (isShowAdBtn)
            {
                RewardVideoController.Instance.CheckStateVideoAds((RewardVideoController.AdState val) =>
                {
                    isShowAdBtn = (val == RewardVideoController.AdState.ready);
                    onComplete(isShowAdBtn);
                });
            }
            else
            {
                onComplete(isShowAdBtn);
            }
        }

        private void SetHandlers()
        {
            if (View != null)
            {
                View.CloseButtonClicked += ViewOnCloseButtonClicked;
                View.BuyButtonClicked += ViewOnBuyButtonClicked;
                View.FreeBoostButtonClicked += ViewOnFreeBoostButtonClicked;
            }
        }

        private void ViewOnCloseButtonClicked()
        {
            // Closing reports failure but still passes the view's number.
            _callback?.Invoke(false, View.Number);
        }

        private void ViewOnBuyButtonClicked()
        {
            float money = PermanentSingleton<ProfileController>.Instance.Current.Currency.GetCurrency("goldCoins").Value;
            // Compares gold coins with the cost the view shows, which Show set from the purchase.
            if (money >= View.Cost)
            {
                View.Hide();
                PermanentSingleton<GamePurchasesManager>.Instance.ApplyGamePurchase(_purchaseExtraBird);
                PermanentSingleton<AnalyticsController>.Instance.LogGamePurchase(_purchaseExtraBird, 
                    "Game.ExtraBirdsPupup", money, 1);

                if (_purchaseExtraBird.Reward is ComboReward)
                {
                    
                    ComboReward reward = (ComboReward)_purchaseExtraBird.Reward;
                    // In a combo reward only the first power-up is reported; the loop stops after
                    // it.
                    foreach (var r in reward.GetRewards())
                    {
                        PowerUpReward powerUpReward = r as PowerUpReward;
                        if (powerUpReward != null)
                        {
                            GameEventManager.Instance.ReportSetPowerUp(powerUpReward.PowerUpType);
                            break;
                        }
                    }
                }
                else if (_purchaseExtraBird.Reward is PowerUpReward)
                {
                    PowerUpReward powerUpReward = (PowerUpReward) _purchaseExtraBird.Reward;
                    GameEventManager.Instance.ReportSetPowerUp(powerUpReward.PowerUpType);
                }

                LocalDataController.IsGetNeedMoreBird = true;
                BuyExtraBalls = true;
                // isAds false marks a paid grant, which the levels offer variant uses to end its
                // offer.
                GEvents.Report(new ExtraMoves() { sender = this, isAds = false, number = View.Number });
                _callback?.Invoke(true, View.Number);
            }
            else
            {
                // When coins run short the popup is not hidden and the callback is not invoked;
                // the shop opens on the coins tab, and OnCloseShop reopens the popup with the
                // saved callback and source.
                Singleton<ShopViewController>.Instance.Show("Game.ExtraBirdsPupup", new ShopViewController.ShowParameteres()
                {
                    showTab = ShopItemsContainer.TabShopType.Coins,
                    OnCompleteShow = OnCloseShop
                });
                // The shortfall is cut to whole coins: a cost of 20 against 12.5 coins reports 7.
                PermanentSingleton<AnalyticsController>.Instance.LogNotEnoughScreenPresented((int)(View.Cost - money), View.Cost, 
                    "ExtraBirds",
                    "ExtraBirds");
            }
        }

        private void OnCloseShop()
        {
            Show(_callback, _source);
        }

        private void ViewOnFreeBoostButtonClicked()
        {
            PermanentSingleton<RewardVideoController>.Instance.StartVideo(
                OnCompleteVideoAds, OnFailVideoAds, "ExtraBirds");
        }

        private void OnCompleteVideoAds()
        {
            // Recording today makes CheckAdsButtonEnabled hide the ad button for the rest of the
            // day.
            SetExtraBirdsUsageDay();
            PermanentSingleton<RewardVideoController>.Instance.AdWatchedCount++;
            View.Hide();
            // The move count for ads comes from the A/B parameters, not from the view.
            GEvents.Report(new ExtraMoves() {sender = this, isAds = true, number = ABTestController.Parametres.NumberExtraBirdsForAds });
            _callback?.Invoke(true, ABTestController.Parametres.NumberExtraBirdsForAds);
        }

        private void OnFailVideoAds(RewardVideoController.AdState val)
        {
            // Any other state shows no message, and the popup stays open.
            switch (val)
            {
                case RewardVideoController.AdState.noAds:
                case RewardVideoController.AdState.noInited:
                    MessageBox.Show(GameplaySettings.VideoReward.MsgAdsNoAvaliable, onTop: MessageBox.ShowType.onTop);
                    break;
                case RewardVideoController.AdState.adsFail:
                    MessageBox.Show(GameplaySettings.VideoReward.MsgFailAds, onTop: MessageBox.ShowType.onTop);
                    break;
                case RewardVideoController.AdState.noInternet:
                    MessageBox.Show(GameplaySettings.VideoReward.FailInternetConnection, onTop: MessageBox.ShowType.onTop);
                    break;
            }
        }

        private void RemoveHandlers()
        {
            if (View != null)
            {
                View.CloseButtonClicked -= ViewOnCloseButtonClicked;
                View.BuyButtonClicked -= ViewOnBuyButtonClicked;
                View.FreeBoostButtonClicked -= ViewOnFreeBoostButtonClicked;
            }
        }
    }
}
