/*
 * Drives the refill-energy popup. Init reads the refill price from the game purchases container.
 * The view's lives count and timer follow global server-time and energy events while this
 * component is enabled. The view's buy and ask-friends buttons are handled here. A buy with enough
 * coins and fewer than 5 energy applies a purchase that grants 5 energy for the coin price, logs
 * analytics, then either invokes RefillEnergyCallback or hides the view. With too few coins it
 * opens the shop instead. View handlers are attached in Init and on each view reassignment, and
 * detached before reassignment and in Dispose.
 */
using System;
using System.Linq;
using Analytics;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Model.Profile;
using BubbleBirds5.View.Facebook;
using static BubbleBirds5.View.Helpers.MessageBox;
using BubbleBirds5.View.Shop;
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using static CalveVel.Analitycs.EventConsts;
using CalveVel.Controller;
using CalveVel.Controller.Reward;
using CalveVel.Helpers.Purchase.Store;
using CalveVel.Helpers.Singleton;
using CalveVel.Model.GamePurchases;
using CalveVel.Model.Rewards;
using CalveVel.Model.Shop;
using CalveVel.Users;
using AnalyticsController = global::Controller.AnalyticsController;

namespace BubbleBirds5.Controller.Shop
{
    public class RefillEnergyController : Singleton<RefillEnergyController>
    {
        [SerializeField]
        private RefillEnergyView _refillEnergyView;
        /// <summary>
        /// Refill price in gold coins. It stays 10 unless Init finds a purchases container, in
        /// which case it becomes the EnergyReward item's cost with any fraction truncated by the
        /// int cast.
        /// </summary>
        private int _refillEnergyCurrency = 10;
        public event Action RefillEnergyCallback;

        /// <summary>
        /// The setter detaches handlers from the old view before swapping. A replaced view then no
        /// longer triggers purchases, and assigning the same view twice does not double-subscribe
        /// it.
        /// </summary>
        public RefillEnergyView RefillEnergyView
        {
            get
            {
                return _refillEnergyView;
            }

            set
            {
                RemoveHandlers();
                _refillEnergyView = value;
                SetHandlers();
            }
        }

        public override void Init()
        {
            if (PermanentSingleton<GamePurchasesManager>.Instance.CurrentContainer != null)
            {
                _refillEnergyCurrency = (int)PermanentSingleton<GamePurchasesManager>.Instance.CurrentContainer.GetItem<EnergyReward>().Cost.Value;
            }

            SetHandlers();
        }

        /// <summary>
        /// Pushes the current timer and energy right after subscribing, so the view is correct
        /// before the first event arrives.
        /// </summary>
        private void OnEnable()
        {
            GEvents.AddListener<GE_Common.UpdateServerTime>(OnUpdateTime);
            GEvents.AddListener<GE_Profile.UpdateEnergy>(OnChangeEnergy);
            UpdateTime(PermanentSingleton<Energy.Logic.EnergyController>.Instance.RemainingTimeAddEnergy);
            UpdateEnergy(PermanentSingleton<Energy.Logic.EnergyController>.Instance.Energy);
        }

        private void OnDisable()
        {
            GEvents.RemoveListener<GE_Common.UpdateServerTime>(OnUpdateTime);
            GEvents.RemoveListener<GE_Profile.UpdateEnergy>(OnChangeEnergy);
        }

        /// <summary>
        /// Buy is re-enabled each time the popup opens, because UpdateEnergy turns it off once
        /// lives reach 5.
        /// </summary>
        public void RefillEnergy(string source)
        {
            if (RefillEnergyView != null)
            {
                RefillEnergyView.Show(_refillEnergyCurrency, source);
				RefillEnergyView.EnableBuy = true;
			}
        }

        private void OnUpdateTime(GE_Common.UpdateServerTime data)
        {
            UpdateTime(PermanentSingleton<Energy.Logic.EnergyController>.Instance.RemainingTimeAddEnergy);
        }

        private void OnChangeEnergy(GE_Profile.UpdateEnergy data)
        {
            UpdateEnergy(PermanentSingleton<Energy.Logic.EnergyController>.Instance.Energy);
        }

        private void UpdateEnergy(int lives)
        {
            _refillEnergyView.SetLivesCount(lives);

            // Buy is disabled only at exactly 5 lives; it is not re-enabled here.
            if (lives == 5)
            {	
				RefillEnergyView.EnableBuy = false;
            }
        }

        private void UpdateTime(TimeSpan remainingTime)
        {
            _refillEnergyView.SetTime(remainingTime);
        }

        private void SetHandlers()
        {
            if (RefillEnergyView != null)
            {
                RefillEnergyView.BuyButtonClicked += RefillEnergyViewOnBuyButtonClicked;
                RefillEnergyView.AskFriednsButtonClicked += RefillEnergyViewOnAskFriednsButtonClicked;
            }
        }

        /// <summary>
        /// With a price of 10 and 25 coins at 2 energy, the refill is applied. At 5 energy nothing
        /// happens. With 7 coins the shop opens and the shortfall of 3 is logged.
        /// </summary>
        private void RefillEnergyViewOnBuyButtonClicked()
        {
            var coins = PermanentSingleton<ProfileController>.Instance.Current.Currency.GetCurrency("goldCoins").Value;
            if (coins >= _refillEnergyCurrency)
            {
                if (PermanentSingleton<Energy.Logic.EnergyController>.Instance.Energy < 5)
                {
                    ApplyRefillEnergy("RefillEnergy");
                    if (RefillEnergyCallback != null)
                    {
                        RefillEnergyCallback();
                    }
                    else
                    {
                        RefillEnergyView.Hide();
                    }
                }
            }
            else
            {
                // A scene name containing "Space" selects the Space shop placement; any other
                // scene uses the Map placement.
                var sceneName = SceneManager.GetActiveScene().name;

                if (sceneName.Contains("Space"))
                {
                    Singleton<ShopViewController>.Instance.Show("Space.RefillEnergyPopup");
                }
                else
                {
                    Singleton<ShopViewController>.Instance.Show("Map.RefillEnergyPopup");
                }

                PermanentSingleton<AnalyticsController>.Instance.LogNotEnoughScreenPresented(_refillEnergyCurrency - (int) coins, _refillEnergyCurrency, "Energy", "Energy");
            }
        }

        /// <summary>
        /// On Yes, picks the first coin item in container order whose currency reward covers the
        /// price. For a price of 10 with packs of 5, 20 and 50, it picks 20. If nothing matches, it
        /// only logs a warning.
        /// </summary>
        private void CTADialogResult(DialogResult dialogResult, object tagObj)
        {
            if (dialogResult == DialogResult.Yes)
            {
                IShopItem shopItem = null;

                var items = PermanentSingleton<ShopManager>.Instance.CurrentContainer.GetItems(ShopItemsContainer.TabShopType.Coins).ToArray();
                for (int i = 0; i < items.Length; i++)
                {
                    var item = items[i];
                    if (item.Reward is CurrencyReward)
                    {
                        var cr = item.Reward as CurrencyReward;
                        if (cr.Currency.Value >= _refillEnergyCurrency)
                        {
                            shopItem = item;
                            break;
                        }
                    }
                }

                if (shopItem != null)
                {
                    PermanentSingleton<LoadingController>.Instance.Show("RefillEnergyController", "CTADialogResult", true);
                    PermanentSingleton<ShopManager>.Instance.TryPurshase(shopItem, ByItemCallback);
                }
                else
                {
                    Debug.LogWarning("!CTA! : Cannot find appropriate shopItem.");
                }
            }
        }

        /// <summary>
        /// The loading overlay is hidden whatever the outcome. On success the bought coins are
        /// credited before the refill is applied.
        /// </summary>
        private void ByItemCallback(IShopItem shopItem, ShopResult result, IStoreResponse response, object tagObj)
        {
            PermanentSingleton<LoadingController>.Instance.Hide("RefillEnergyController", "ByItemCallback");
            if (result.Success)
            {
                RewardController.Instance.ApplyReward(RewardApplier.Default, shopItem.Reward);

                ApplyRefillEnergy("CTA.RefillEnergy");
            }
        }

        /// <summary>
        /// Builds a purchase named "refillEnergy" that grants 5 energy and costs the current price
        /// in goldCoins.
        /// </summary>
        private void ApplyRefillEnergy(string place)
        {
            var energyReward = EnergyReward.Create(5);
            var purshase = new GamePurchaseBase(
                "refillEnergy",
                energyReward,
                new CalveVel.Model.Currency.GameCurrency("goldCoins") { Value = _refillEnergyCurrency }) { Name = "refillEnergy" };


			// The coin balance and energy are captured before the purchase is applied, so
			// analytics receive the pre-purchase values.
			var balanceBefore = PermanentSingleton<ProfileController>.Instance.Current.Currency.GetCurrency("goldCoins").Value;
            var energyBefore = PermanentSingleton<Energy.Logic.EnergyController>.Instance.AnalyticsEnergy;

            PermanentSingleton<GamePurchasesManager>.Instance.ApplyGamePurchase(purshase);
            PermanentSingleton<AudioManager>.Instance.PlayEffect(AudioManager.ClipType.RefillEnergy);
            PermanentSingleton<AnalyticsController>.Instance.LogGamePurchase(purshase, place, balanceBefore);

            // Logs an energy income event sourced as a purchase, passing the coin balance and
            // energy from before the purchase.
            AnalyticEventLogger.LogCurrencyBalanceEvent(CurrencyBalanceEvent.CurrencyType.energy, CurrencyBalanceEvent.BalanceType.income, CurrencyBalanceEvent.SourceType.purchase, (int) balanceBefore, energyBefore);
        }

        private void RefillEnergyViewOnAskFriednsButtonClicked()
        {
			// Facebook users get the friend picker directly. Other users are asked to connect
			// first, and ConnectFbCallback retries this handler afterwards.
			if (PermanentSingleton<ProfileController>.Instance.Current.User.Type == UserType.Facebook)
			{
				var title = ScriptLocalization.Get("FB/Dialog/SendMeEnergy_dialogTitle");
				var button = ScriptLocalization.Get("Buttons/AskFriends");
				var message = ScriptLocalization.Get("FB/Dialog/SendMeEnergy_msg");
				var cta = ScriptLocalization.Get("FB/Dialog/SendMeEnergy_title");
				FBFriendsDialog.Instance.ShowDialog(title, button, message, cta, "Refill request", FriendsListType.All, SendRequestCallback, "Energy");
			}
			else
			{
				PermanentSingleton<ProfileController>.Instance.ConnectFB(ConnectFbCallback, "RefillEnergyPopup");
            }
        }

		private void ConnectFbCallback(Profile profile)
		{
			// Acts only if the connection yields a Facebook profile. It records the last map
			// element as LevelProgressID, then re-runs the click handler, which now takes the
			// Facebook branch.
			if (profile != null && profile.User.Type == UserType.Facebook)
			{
				PermanentSingleton<NavigationManager>.Instance.AddContextValue("LevelProgressID", profile.GetMapProgress().Last.MapElementID);
				RefillEnergyViewOnAskFriednsButtonClicked();
			}
        }
        
        /// <summary>
        /// Does nothing for a null or empty selection.
        /// </summary>
        private void SendRequestCallback(System.Collections.Generic.List<FBRequest> list)
        {
            if (list != null && list.Count > 0)
            {
                var userIds = new System.Collections.Generic.List<string>();
                var tempFriendId = new System.Collections.Generic.List<string>();
                var count = list.Count;
                // Splits friends by InGame. For example, 3 picks with 1 in-game send one Ask with
                // 1 id (flag true) and one with 2 ids (flag false). An empty group sends no
                // request.
                for (var i = 0; i < count; i++)
                {
                    if (list[i].InGame)
						tempFriendId.Add(list[i].UserID);
					else
						userIds.Add(list[i].UserID);
				}
                if (tempFriendId.Count > 0)
					PermanentSingleton<RequestsManager>.Instance.Ask("energy", tempFriendId.ToArray(), true, AskGiftActionCallback);      
                if (userIds.Count > 0)
					PermanentSingleton<RequestsManager>.Instance.Ask("energy", userIds.ToArray(), false, AskGiftActionCallback);            
            }
        }

        /// <summary>
        /// The request result is ignored.
        /// </summary>
        private void AskGiftActionCallback(bool result, object tagObj)
        {
        }

        private void RemoveHandlers()
        {
            if (RefillEnergyView != null)
            {
                RefillEnergyView.BuyButtonClicked -= RefillEnergyViewOnBuyButtonClicked;
                RefillEnergyView.AskFriednsButtonClicked -= RefillEnergyViewOnAskFriednsButtonClicked;
            }
        }

        /// <summary>
        /// Detaches view handlers before the base disposal runs.
        /// </summary>
        public override void Dispose()
        {
            RemoveHandlers();
            base.Dispose();
        }
    }
}
