/*
 * Drives the shop window. It opens the window through the window controller with a chosen tab and
 * turns item clicks into purchases through the shop manager. When a purchase succeeds it applies,
 * logs and announces the reward. View handlers are attached in Init and whenever ShopUI is
 * replaced, and detached on replacement and in Dispose. The source passed to Show is kept for
 * later use: it tags purchases for analytics and reopens the shop after a failed purchase or from
 * the info popup. Store items are requested once, on the first enable or container change, and
 * pushed into the view when they arrive.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.Events;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.MetaGame.Controller;
using BubbleBirds5.Model.PowerUps;
using BubbleBirds5.Offers.Logic;
using BubbleBirds5.View.Helpers;
using BubbleBirds5.View.Shop;
using Controller;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using CalveVel.Controller;
using CalveVel.Controller.Reward;
using CalveVel.Helpers.Purchase;
using CalveVel.Helpers.Purchase.Store;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.UI;
using CalveVel.Model;
using CalveVel.Model.Rewards;
using CalveVel.Model.Shop;
using CalveVel.Profile;
using CalveVel.View;
using CalveVel.View.Popups;
namespace BubbleBirds5.Controller.Shop
{
    public class ShopViewController : Singleton<ShopViewController>
    {
        /// <summary>
        /// Fallback show options: no tab, so GetDefaultTab decides, and a show priority of -1000.
        /// </summary>
        private ShopViewController.ShowParameteres defaultParam = new ShopViewController.ShowParameteres();

        private const int REWARD_FOR_VODEO = 1;

        /// <summary>
        /// Parameters from the last Show call. MessageBoxClosed reopens the shop with them, or with
        /// defaultParam when none are stored.
        /// </summary>
        private ShopViewController.ShowParameteres _currentShowParam;

        [SerializeField]
        private ShopView _shopView;

        [SerializeField]
        private ShopItemInfoPopup _infoPopup;

        /// <summary>
        /// Source from the last Show. With ".Market" appended it becomes the purchase place and the
        /// analytics location, and it is also handed to the info popup.
        /// </summary>
        private string _openingSource;

        private bool _rewardVideoCompleted;

        /// <summary>
        /// Set on the first CacheShopItem call and never cleared here, so store items are fetched
        /// only once per instance.
        /// </summary>
        private bool isCachedShop;

        /// <summary>
        /// Item ID to icon name table, rebuilt by InitIconDictionary on every SetHandlers call.
        /// </summary>
        private Dictionary<string, string> nameIconDict = new Dictionary<string, string>();

        /// <summary>
        /// Power-up type to purchasable item IDs, each list ordered xs, s, m; filled in Init.
        /// </summary>
        private Dictionary<PowerUpType, List<string>> powerUpTypePurchase = new Dictionary<PowerUpType, List<string>>();

        public ShopView ShopUI
        {
            get
            {
                return this._shopView;
            }
            set
            {
                // The handlers come off the old view before the swap, so clicks on a view that is
                // no longer assigned cannot still start purchases.
                this.RemoveHandlers();
                this._shopView = value;
                this.SetHandlers();
            }
        }

        public bool IsActiveTabSpecial
        {
            get
            {
                // True only when the special tab is active, the user is not marked payable, and
                // the offers controller reports both available and active offers.
                return PermanentSingleton<ShopManager>.Instance.IsActiveScpecialTab && !PermanentSingleton<ShopManager>.Instance.IsUserPayable && PermanentSingleton<OffersController>.Instance.IsExistAvaliableOffers() && PermanentSingleton<OffersController>.Instance.IsExistActiveOffers();
            }
        }

        public override void Init()
        {
            base.Init();
            this.SetHandlers();
            // The power-up table is built last. Before Init, GetAllPurchasePowerUp finds an empty
            // dictionary.
            this.InitDictionaryPurchaes();
        }

        public List<string> GetAllPurchasePowerUp(PowerUpType type)
        {
            // The indexer throws KeyNotFoundException for any type other than Bomb, Rainbow or
            // Fire. It returns the stored list object itself, so changes made by a caller alter
            // the table.
            List<string> result = this.powerUpTypePurchase[type];
            return result;
        }

        private void OnEnable()
        {
            // Loading is shown until UpdateShopItemsCallback delivers items. A container that is
            // already current is cached at once; the listener catches containers that arrive
            // later.
            this.ShopUI.ShowLoading();
            GEvents.AddListener<GE_Shop.ChangeShopItemContainer>(new EventsManager<GlobalEvent>.EventDelegate<GE_Shop.ChangeShopItemContainer>(this.OnChangeCurrentContainer));
            if (PermanentSingleton<ShopManager>.Instance.CurrentContainer != null)
            {
                this.CacheShopItem(PermanentSingleton<ShopManager>.Instance.CurrentContainer);
            }
        }

        private void OnDisable()
        {
            // Removing through a new delegate over the same method works because delegate equality
            // compares target and method.
            GEvents.RemoveListener<GE_Shop.ChangeShopItemContainer>(new EventsManager<GlobalEvent>.EventDelegate<GE_Shop.ChangeShopItemContainer>(this.OnChangeCurrentContainer));
        }

        private void SetHandlers()
        {
            if (this.ShopUI != null)
            {
                this.ShopUI.ShopItemClicked += new Action<ShopItemView>(this.ShopViewOnShopItemClicked);
                this.ShopUI.RestorePurchaseClicked += new Action(this.ShopViewOnRestorePurchaseClicked);
            }
            // Runs on every ShopUI assignment as well as in Init.
            this.InitIconDictionary();
        }

        /// <summary>
        /// Fixed table from item IDs to icon names. Several IDs share an icon: starterpack and
        /// specialpack both map to specialItem1, and sgoldcoinspack, scoinspack and
        /// special_pack_offer_8 all map to coinPack2.
        /// </summary>
        private void InitIconDictionary()
        {
            // Clearing first lets this run repeatedly; otherwise Add would throw on keys that
            // already exist.
            this.nameIconDict.Clear();
            this.nameIconDict.Add("xsgoldcoinspack", "coin");
            this.nameIconDict.Add("sgoldcoinspack", "coinPack2");
            this.nameIconDict.Add("mgoldcoinspack", "coinPack3");
            this.nameIconDict.Add("lgoldcoinspack", "coinPack4");
            this.nameIconDict.Add("xlgoldcoinspack", "coinPack5");
            this.nameIconDict.Add("starterpack", "specialItem1");
            this.nameIconDict.Add("specialpack", "specialItem1");
            this.nameIconDict.Add("special_pack_offer_8", "coinPack2");
            this.nameIconDict.Add("special_pack_offer_9", "coinPack5");
            this.nameIconDict.Add("xscoinspack", "coin");
            this.nameIconDict.Add("scoinspack", "coinPack2");
            this.nameIconDict.Add("mcoinspack", "coinPack3");
            this.nameIconDict.Add("lcoinspack", "coinPack4");
            this.nameIconDict.Add("xlcoinspack", "coinPack5");
            this.nameIconDict.Add("unlimlives", "permanentUnlimLives");
            this.nameIconDict.Add("superbird", "permanentSuperBird");
            this.nameIconDict.Add("fullaim", "permanentAim");
            this.nameIconDict.Add("noads", "permanentNoAds");
        }

        public string GetNameIcon(string idItem)
        {
            string result;
            // An ID with no entry, such as birdbundle, yields "noFindIcon" instead of throwing. A
            // null ID throws from ContainsKey.
            if (this.nameIconDict.ContainsKey(idItem))
            {
                result = this.nameIconDict[idItem];
            }
            else
            {
                result = "noFindIcon";
            }
            return result;
        }

        public void ShowInfoPopup(ShopItemView item)
        {
            // Closing the popup reopens the shop with the stored source but the default
            // parameters, not those of the earlier Show.
            this._infoPopup.Show(item, this._openingSource, delegate
            {
                this.Show(this._openingSource);
            });
        }

        public void TryPurchaseShopItem(IShopItem shopItem, Action<ShopResult> callbackPurhase = null, bool redirectToShop = true)
        {
            // This overlay is hidden at the start of BuyItemCallback, whatever the result.
            PermanentSingleton<LoadingController>.Instance.Show("ShopViewController", "TryPurchaseShopItem", true);
            // The purchase context travels to the shop manager as the tag object and comes back in
            // BuyItemCallback and, on failure, in MessageBoxClosed. For example, source "Map"
            // gives the place "Map.Market".
            ShopViewController.PurchaseParametres purchaseParametres = new ShopViewController.PurchaseParametres
            {
                onEndPurhase = callbackPurhase,
                needRedirectToShop = redirectToShop,
                placeForPurchase = this._openingSource + ".Market"
            };
            PermanentSingleton<ShopManager>.Instance.TryPurshase(shopItem, new Action<IShopItem, ShopResult, IStoreResponse, object>(this.BuyItemCallback), purchaseParametres);
        }

        private void ShopViewOnShopItemClicked(ShopItemView shopItemView)
        {
            // Clicks from the view have no completion callback and always ask to reopen the shop
            // after a failure.
            this.TryPurchaseShopItem(shopItemView.ShopItem, null, true);
        }

        private void BuyItemCallback(IShopItem shopItem, ShopResult result, IStoreResponse response, object tagObj)
        {
            PermanentSingleton<LoadingController>.Instance.Hide("ShopViewController", "BuyItemCallback");
            // When there is no tag this stays null. MessageBoxClosed then falls back to defaults,
            // which reopen the shop.
            ShopViewController.PurchaseParametres purchaseParametres = null;
            if (tagObj != null)
            {
                purchaseParametres = (tagObj as ShopViewController.PurchaseParametres);
                if (purchaseParametres == null)
                {
                    // A tag of another type is replaced by defaults, which carry no callback.
                    purchaseParametres = new ShopViewController.PurchaseParametres();
                }
                if (purchaseParametres.onEndPurhase != null)
                {
                    // The caller's callback runs before any reward is applied or any error box
                    // appears.
                    purchaseParametres.onEndPurhase(result);
                }
            }
            if (result.Success)
            {
                this.ApplyRewardForPurchase(shopItem, response);
            }
            else
            {
                // On failure an error box appears. The parameters go along with it so
                // MessageBoxClosed can decide whether to reopen the shop.
                MessageBox.Show(ScriptLocalization.Get("Popup/Messages/UnablePurchase"), MessageBox.ShowType.onTop, MessageBox.MessageBoxIcon.Error, MessageBox.MessageBoxButtons.Ok, new Action<MessageBox.DialogResult, object>(this.MessageBoxClosed), purchaseParametres, MessageBox.ErrorPopupType.PurchaseError);
            }
        }

        private void ApplyRewardForPurchase(IShopItem shopItem, IStoreResponse response)
        {
            // The coin balance is read before the reward is applied, so the difference afterwards
            // is the coins granted. For example, 500 before and 1700 after reports 1200.
            float value = PermanentSingleton<ProfileController>.Instance.Current.Currency.GetCurrency("goldCoins").Value;
            RewardController.Instance.ApplyReward(RewardApplier.Default, shopItem.Reward);
            PermanentSingleton<AudioManager>.Instance.PlayEffect(AudioManager.ClipType.PurchaseMade, 1f, 1f, -1);
            // Analytics are skipped in builds that use fake purchases.
            if (!BuildDataSettings.Get.UseFakePurchase)
            {
                PermanentSingleton<AnalyticsController>.Instance.LogPurchaseItem(shopItem, this._openingSource + ".Market", value, response);
            }
            // Special rewards are not announced here. Every other reward is reported with the coin
            // gain, truncated toward zero by the int cast.
            if (!(shopItem.Reward is SpecialReward))
            {
                this.ReportEvent(shopItem, (int)(PermanentSingleton<ProfileController>.Instance.Current.Currency.GetCurrency("goldCoins").Value - value));
            }
        }

        /// <summary>
        /// Announces a single reward entry to the UI through a global event. Coin items use the
        /// coin gain as their count and a blank description. The permanent items and birdbundle use
        /// a count of 1 and the item's own description. The item's short description is always the
        /// title.
        /// </summary>
        private void ReportEvent(IShopItem shopItem, int coins)
        {
            TypeReward type = this.ShopItemIdToTypeReward(shopItem.ShopItemInfo.ID);
            int number = 1;
            string title = shopItem.ShopItemInfo.ShortDescription;
            string description = shopItem.ShopItemInfo.Description;
            if (type == TypeReward.Coins)
            {
                number = coins;
                description = string.Empty;
            }
            List<BaseReward> rewards = new List<BaseReward>
			{
				new BaseReward
				{
					type = type,
					number = number
				}
			};
            GEvents.Report(new GE_Rewards.ApplyRewardsUI
            {
                rewards = rewards,
                onEndUIApplyRewards = delegate
                {
                },
                title = title,
                description = description
            }, null);
        }

        /// <summary>
        /// Maps the five known non-coin item IDs to their reward types. Any other ID, including
        /// null, is treated as coins.
        /// </summary>
        private TypeReward ShopItemIdToTypeReward(string id)
        {
            if (id != null)
            {
                switch (id)
                {
                    case "unlimlives":
                        return TypeReward.PermanentLives;
                    case "superbird":
                        return TypeReward.PermanentBird;
                    case "fullaim":
                        return TypeReward.PermanentAim;
                    case "noads":
                        return TypeReward.PermanentNoAds;
                    case "birdbundle":
                        return TypeReward.Birdbundle;
                }
            }
            return TypeReward.Coins;
        }

        private void MessageBoxClosed(MessageBox.DialogResult result, object obj)
        {
            ShopViewController.PurchaseParametres purchaseParametres = null;
            if (obj != null)
            {
                purchaseParametres = (obj as ShopViewController.PurchaseParametres);
            }
            // A null or foreign object becomes default parameters, whose needRedirectToShop is
            // true. The shop therefore reopens unless a caller passed redirectToShop false.
            if (purchaseParametres == null)
            {
                purchaseParametres = new ShopViewController.PurchaseParametres();
            }
            if (purchaseParametres.needRedirectToShop)
            {
                // Reopens with the last stored parameters, or with defaults when the stored value
                // is null.
                this.Show(this._openingSource, this._currentShowParam ?? this.defaultParam);
            }
        }

        private void RemoveHandlers()
        {
            if (this.ShopUI != null)
            {
                this.ShopUI.ShopItemClicked -= new Action<ShopItemView>(this.ShopViewOnShopItemClicked);
                this.ShopUI.RestorePurchaseClicked -= new Action(this.ShopViewOnRestorePurchaseClicked);
            }
        }

        public void Show(string source)
        {
            this.Show(source, this.defaultParam);
        }

        public void Show(string source, ShopViewController.ShowParameteres param)
        {
            // Stored before the window opens so purchases, the info popup and error recovery all
            // reuse this source and these parameters.
            this._openingSource = source;
            this._currentShowParam = param;
            // A tab of none falls back to GetDefaultTab: Offers when the special tab is active,
            // otherwise Coins.
            ShopItemsContainer.TabShopType showTab = (param == null || param.showTab == ShopItemsContainer.TabShopType.none) ? this.GetDefaultTab() : param.showTab;
            Singleton<WindowController>.Instance.Show<ShopView>(new ShopView.ShowParams
            {
                CurrencyComponent = PermanentSingleton<ProfileController>.Instance.Current.Currency,
                showOrder = param.ShowPriority,
                Source = this._openingSource,
                ShowTab = showTab,
                needHidePreviewWindow = true,
                OnCompleteShow = param.OnCompleteShow
            });
        }

        private ShopItemsContainer.TabShopType GetDefaultTab()
        {
            ShopItemsContainer.TabShopType result = ShopItemsContainer.TabShopType.none;
            if (PermanentSingleton<ShopManager>.Instance.IsActiveScpecialTab)
            {
                result = ShopItemsContainer.TabShopType.Offers;
            }
            else
            {
                result = ShopItemsContainer.TabShopType.Coins;
            }
            return result;
        }

        private void OnChangeCurrentContainer(GE_Shop.ChangeShopItemContainer data)
        {
            this.CacheShopItem(data.container);
        }

        private void CacheShopItem(ShopItemsContainer container)
        {
            // Only the first container ever passed triggers a fetch; later container changes are
            // ignored.
            if (!this.isCachedShop)
            {
                this.isCachedShop = true;
                PermanentSingleton<ShopManager>.Instance.GetStoreItems(container, new Action<ShopItemsContainer>(this.UpdateShopItemsCallback));
            }
        }

        private void UpdateShopItemsCallback(ShopItemsContainer container)
        {
            // Items are pushed only if a view is assigned. Otherwise the result is dropped and,
            // since the flag is already set, is not requested again.
            if (this.ShopUI != null)
            {
                this.ShopUI.UpdateItems(container);
            }
        }

        public void Hide()
        {
        }

        public override void Dispose()
        {
            this.RemoveHandlers();
            base.Dispose();
        }

        private void ShopViewOnRestorePurchaseClicked()
        {
            // No request object is passed; RestorePurchasedItems receives the store response.
            PermanentSingleton<PurchaseManager>.Instance.RestorePurchasedItems(new Action<IStoreResponse, object>(this.RestorePurchasedItems), null);
        }

        private void RestorePurchasedItems(IStoreResponse result, object requestObj)
        {
            // Each returned store item is matched by SKU against the view's restorable items, and
            // IDs with no match are skipped. Failures are only logged.
            if (result.GetStatus() == StoreRequestStatus.Success)
            {
                List<IShopItem> shopItemsForRestore = this.ShopUI.GetShopItemsForRestore();
                StoreItem[] items = result.GetItems();
                for (int i = 0; i < items.Length; i++)
                {
                    StoreItem item = items[i];
                    // item is declared inside the loop body, so each lambda compares against the
                    // current iteration's ID.
                    IShopItem shopItem = shopItemsForRestore.Find((IShopItem x) => x.GetSKU() == item.ID);
                    if (shopItem != null)
                    {
                        this.RestoredPurchasedItem(shopItem);
                    }
                }
            }
            else
            {
                Debug.LogErrorFormat("RestorePurchasedItems error: {0}", new object[]
				{
					result.GetErrorMessage()
				});
            }
        }

        private void RestoredPurchasedItem(IShopItem item)
        {
            // Restores reapply the reward without the sound, analytics or UI announcement that
            // ApplyRewardForPurchase adds.
            RewardController.Instance.ApplyReward(RewardApplier.Default, item.Reward);
        }

        private void InitDictionaryPurchaes()
        {
            // Clearing first makes a repeat call rebuild the three-tier lists for Bomb, Rainbow
            // and Fire instead of appending to them.
            this.powerUpTypePurchase.Clear();
            this.powerUpTypePurchase[PowerUpType.Bomb] = new List<string>();
            this.powerUpTypePurchase[PowerUpType.Bomb].Add("powerUp_bomb_xs");
            this.powerUpTypePurchase[PowerUpType.Bomb].Add("powerUp_bomb_s");
            this.powerUpTypePurchase[PowerUpType.Bomb].Add("powerUp_bomb_m");
            this.powerUpTypePurchase[PowerUpType.Rainbow] = new List<string>();
            this.powerUpTypePurchase[PowerUpType.Rainbow].Add("powerUp_rainbow_xs");
            this.powerUpTypePurchase[PowerUpType.Rainbow].Add("powerUp_rainbow_s");
            this.powerUpTypePurchase[PowerUpType.Rainbow].Add("powerUp_rainbow_m");
            this.powerUpTypePurchase[PowerUpType.Fire] = new List<string>();
            this.powerUpTypePurchase[PowerUpType.Fire].Add("powerUp_fire_xs");
            this.powerUpTypePurchase[PowerUpType.Fire].Add("powerUp_fire_s");
            this.powerUpTypePurchase[PowerUpType.Fire].Add("powerUp_fire_m");
        }

        /// <summary>
        /// Show options. A tab of none means GetDefaultTab chooses. ShowPriority becomes the
        /// window's show order, and OnCompleteShow is passed on to the view.
        /// </summary>
        public sealed class ShowParameteres
        {
            public ShopItemsContainer.TabShopType showTab = ShopItemsContainer.TabShopType.none;

            public Action OnCompleteShow;

            public int ShowPriority = -1000;
        }

        /// <summary>
        /// Purchase context carried as the tag object: a callback run with the result, whether to
        /// reopen the shop after a failure, and the place string built from the opening source.
        /// </summary>
        public sealed class PurchaseParametres
        {
            public Action<ShopResult> onEndPurhase;

            public bool needRedirectToShop = true;

            public string placeForPurchase = string.Empty;
        }
    }
}
