/*
 * Runs the shop window. It keeps one list of item views per tab type, rebuilds those lists from
 * the shop manager's current container, switches between tabs, shows the gold balance and passes
 * buy clicks on to listeners. Views come from a fabric component that is added on first use, and
 * they are matched to items by position: UpdateTabs keeps a view when the fabric accepts it,
 * replaces it otherwise, and then removes any extra views. While the window is enabled, global
 * shop, offer and purchase events trigger a slightly delayed refresh that also shows or hides the
 * offers tab. Showing the window hides the main panel buttons and any ad banner; hiding it
 * restores both.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.View.Window;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.Events;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Common;
using static BubbleBirds5.GlobalEvents.GE_Offer;
using static BubbleBirds5.GlobalEvents.GE_Shop;
using Controller;
using UnityEngine;
using CalveVel.Application;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using CalveVel.Model.Shop;
using CalveVel.Profile;

namespace BubbleBirds5.View.Shop {
	public class ShopView : BaseWindow<ShopView.ShowParams> {
		public event Action<ShopItemView> ShopItemClicked;
		public event Action CloseClicked;
		public event Action RestorePurchaseClicked;

		public sealed class ShowParams : DefaultWindowParam {
			public string Source = string.Empty;
			public GameCurrencyComponent CurrencyComponent;
			public ShopItemsContainer.TabShopType ShowTab;
			public Action OnCompleteShow;
		} 

		[SerializeField] UIButton _closeButton;
		[SerializeField] UILabel _balanceLabel;
		[SerializeField] ShopTab[] _tabs;
		[SerializeField] UISprite _loadingAnimation;
		
		[SerializeField] GameObject _objIndicators;

		/// <summary>
		/// Indexed by the integer value of TabShopType, with one list per enum value, none
		/// included; the order of a list matches the order of the views in that tab.
		/// </summary>
		List<List<ShopItemView>> _items;
		ShopTab _activeTab;
		GameCurrencyComponent _currencyComponent;
		int _currencyExchangeRate;
		bool _instSpecialItem;
	    IShopItemViewFabric _shopItemViewFabric;
		ShopItemsContainer _container;
		bool _enableLog;
		bool _needShowBanner;

		public ShopTab ActiveTab { get { return _activeTab; } }
	    /// <summary>
	    /// On first access this adds a ShopItemViewFabric component to this GameObject and
	    /// initializes it; later accesses reuse that instance.
	    /// </summary>
	    public IShopItemViewFabric ShopItemViewFabric {
	        get {
		        if (_shopItemViewFabric == null) {
			        _shopItemViewFabric = gameObject.AddComponent<ShopItemViewFabric>();
			        _shopItemViewFabric.Initialize();
		        }
		        return _shopItemViewFabric;
		    }
	    }

		public override void OnInit() {
			showDarkBack = false;

			// Reading the property here forces the fabric to be created during init.
			if (ShopItemViewFabric == null) {
				Debug.LogError("Error init ShopItemViewFabric!");
			}

			_closeButton.onClick.Add(new EventDelegate(OnClickCloseButton));

			// Building one list per enum value lets a tab type cast to int index _items directly,
			// which assumes the enum values run contiguously from zero.
			Array values = Enum.GetValues(typeof(ShopItemsContainer.TabShopType));
			_items = new List<List<ShopItemView>>();
			for (int i = 0; i < values.Length; i++) {
				_items.Add(new List<ShopItemView>());
			}

			for (int i = 0; i < _tabs.Length; i++) {
				_tabs[i].TabClicked += OnTabClicked;
				_tabs[i].SetVisible(true);
			}

			base.OnInit();
		}

		/// <summary>
		/// Goes through OnTabClicked, so choosing the tab that is already active does nothing, and
		/// an actual switch is logged to analytics.
		/// </summary>
		public void ShowTab(ShopItemsContainer.TabShopType val) {
			ShopTab shopTab = GetTab(val);
			if (shopTab != null) {
				OnTabClicked(shopTab);
			}
		}

		public void ShowLoading() {
			NGUITools.SetActive(_loadingAnimation.gameObject, true);
		}
		
		public void UpdateItems(ShopItemsContainer container) {
			HideLoading();
			UpdateTabs(container);
		}

		public List<IShopItem> GetShopItemsForRestore() {
			List<IShopItem> shopItems = new List<IShopItem>();
			return shopItems;
		}

		protected override void OnPreShowWindow(ShowParams data) {
			// The indicators are visible only when the current scene is the game scene.
			NGUITools.SetActive(_objIndicators,
				PermanentSingleton<NavigationManager>.Instance.CurrentTypeScene == TypeScenes.game);

			if (data != null) {
				// GetTab returns null when no tab has the requested type, and SetActiveTab(null)
				// then deactivates every tab.
				SetActiveTab(GetTab(data.ShowTab));
				data.showWithAnim = true;
				data.showOrder = 5;
			}

			RepositionTabs();

			BubbleBirds5.GlobalEvents.GE_Common.ChangeActiveBtnMainPanel e = new BubbleBirds5.GlobalEvents.GE_Common.ChangeActiveBtnMainPanel();
			e.isActive = false;
			GEvents.Report(e);

			// Records that this window hid the banner, so OnAfterHide shows it again only in that
			// case.
			if (PermanentSingleton<ADController>.Instance.BannerShowed) {
				PermanentSingleton<ADController>.Instance.HideBanner(true);
				_needShowBanner = true;
			}

			base.OnPreShowWindow(data);
		}

		protected override void OnAfterShowWindow(ShowParams data) {
			// Without data there is no currency component, so the balance, the analytics call and
			// the base call are all skipped.
			if (data == null) {
				Debug.LogException(new Exception("ShopView OnAfterShowWindow with null data"));
				return;
			}

			_currencyComponent = data.CurrencyComponent;
			_currencyComponent.AddPropertyChangeAction(OnPropertyProfileChanged);
			// For example, 12345.5 is shown as "12 345.5", with at most two decimals; the space is
			// a literal.
			_balanceLabel.text = _currencyComponent.GetCurrency("goldCoins").Value.ToString("### ##0.##");

			PermanentSingleton<AnalyticsController>.Instance.LogStoreOpened(ActiveTab.TabName, data.Source, "hard");

			base.OnAfterShowWindow(data);
		}

		protected override void OnBeforeHide() {
			// Unsubscribes the component that OnAfterShowWindow subscribed; it is still null if
			// the window was never shown with data.
			if (_currencyComponent != null) {
				_currencyComponent.RemovePropertyChangeAction(OnPropertyProfileChanged);
			}

			BubbleBirds5.GlobalEvents.GE_Common.ChangeActiveBtnMainPanel e = new BubbleBirds5.GlobalEvents.GE_Common.ChangeActiveBtnMainPanel();
			e.isActive = true;
			GEvents.Report(e);

			// The caller's OnCompleteShow callback runs when the window starts to hide.
			if (Parameters != null && Parameters.OnCompleteShow != null) {
				Parameters.OnCompleteShow();
			}

			base.OnBeforeHide();
		}

		protected override void OnAfterHide() {
			if (_needShowBanner) {
				_needShowBanner = false;
				PermanentSingleton<ADController>.Instance.ShowBanner(true);
			}

			base.OnAfterHide();
		}

		/// <summary>
		/// The event subscriptions last only while the object is enabled. Enabling also loads the
		/// shop manager's current container right away and schedules a tab refresh.
		/// </summary>
		void OnEnable() {
			GEvents.AddListener<UpdateUIShop>(OnUpdateUIShop);
			GEvents.AddListener<ChangeStatePayble>(OnChangePayble);
			GEvents.AddListener<OfferChangeState>(OnChangeStateOffer);
			GEvents.AddListener<RealPurchaseItem>(OnRealPurchase);
			OnUpdateUIShop(null);
			RefreshTabs();
		}

		void OnDisable() {
			GEvents.RemoveListener<UpdateUIShop>(OnUpdateUIShop);
			GEvents.RemoveListener<ChangeStatePayble>(OnChangePayble);
			GEvents.RemoveListener<OfferChangeState>(OnChangeStateOffer);
			GEvents.RemoveListener<RealPurchaseItem>(OnRealPurchase);
		}

		void OnDestroy() {
			Clear();
		}

		void Awake() {
		}

		/// <summary>
		/// Only the matching tab is marked active, so passing null deactivates all of them. A
		/// delayed refresh follows so that the offers tab's visibility is checked again.
		/// </summary>
		void SetActiveTab(ShopTab tab) {
			_activeTab = tab;
			for (int i = 0; i < _tabs.Length; i++) {
				ShopTab other = _tabs[i];
				other.SetActive(tab == other);
			}

			RefreshTabs();
		}

		void HideLoading() {
			if (_loadingAnimation != null) {
				NGUITools.SetActive(_loadingAnimation.gameObject, false);
			}
		}

		void Clear() {
			for (int i = 0; i < _items.Count; i++) {
				ClearTabItems(_items[i]);
			}
		}

		void ClearTabItems(List<ShopItemView> items) {
			if (items == null) {
				return;
			}

			// Each view's buy event is unsubscribed before its GameObject is destroyed, and the
			// list is emptied after the loop.
			for (int i = 0, cnt = items.Count; i < cnt; i++) {
				items[i].BuyButtonClicked -= OnBuyButtonItemClicked;
				Destroy(items[i].gameObject);
			}

			items.Clear();
		}

		void RepositionTabs() {
			foreach (var tab in _tabs) {
				if (tab.IsDirty) {
					tab.RepositionItems();
				}
			}
		}

		/// <summary>
		/// Goes through every tab type except none and pairs the container's items with the
		/// existing views by position, so item k goes with view k. Views past the last item are
		/// removed. A tab's view list is passed to the ShopTab only if one of its views was
		/// replaced. For example, with 4 views and 3 items, views 0 to 2 are kept or replaced and
		/// view 3 is destroyed.
		/// </summary>
		void UpdateTabs(ShopItemsContainer container) {
			// _items stays null until OnInit has run.
			if (_items == null) {
				return;
			}

			if (container == null) {
				Debug.LogException(new Exception("UpdateTabs error!!! set conatainer is null"));
				return;
			}

			_container = container;

			var isDirty = false;
			foreach (var type in Enum.GetValues(typeof(ShopItemsContainer.TabShopType))) {
				ShopItemsContainer.TabShopType tabType = (ShopItemsContainer.TabShopType)type;

				if (tabType == ShopItemsContainer.TabShopType.none) {
					continue;
				}

				ShopTab tab = GetTab(tabType);

				int indexItemView = 0;
				var isDirtyTab = false;
				foreach (IShopItem shopItem in container.GetItems(tabType)) {
					// A null entry is skipped without advancing the index, so the items after it
					// move up into its slot.
					if (shopItem == null) {
						Debug.LogErrorFormat("Error!!! shopItem type: {0} == null", tabType);
						continue;
					}

					if (TryAddShopItem(shopItem, tab, indexItemView)) {
						isDirty = true;
						isDirtyTab = true;
					}

					indexItemView++;
				}

				RemoveItemViewRange(tabType, indexItemView);

				if (isDirtyTab) {
					tab.SetItems(GetTabItems(tabType));
				}
			}

			if (isDirty) {
				RepositionTabs();
			}
		}

		/// <summary>
		/// Keeps the view at this index when the fabric says it fits the item. Otherwise it
		/// destroys that view, creates a new one under this window's transform and inserts it at
		/// the same index. In both cases the view is then bound to the item. Returns true only when
		/// a view was created.
		/// </summary>
		bool TryAddShopItem(IShopItem shopItem, ShopTab currentTab, int indexItemView) {
			var isDirtyTab = false;
			if (_items == null) {
				return false;
			}

			var shopItemView = GetItemView(currentTab.typeTab, indexItemView);

			var correctItemView = ShopItemViewFabric.IsCorrectView(shopItemView, shopItem);
			if (!correctItemView) {
				isDirtyTab = true;
				TryRemoveItem(shopItemView, currentTab.typeTab);
				shopItemView = ShopItemViewFabric.CreateItemView(shopItem, transform);
			    AddItem(shopItemView, currentTab.typeTab, indexItemView);
			    if (_enableLog) {
			        Debug.LogFormat("AddItem {0} {1}", shopItem.Id, shopItemView);
			    }
				currentTab.SetDirty();
		    }

			if (shopItemView != null) {
				shopItemView.SetShopItem(shopItem);
			}

			return isDirtyTab;
		}

		ShopItemView GetItemView(ShopItemsContainer.TabShopType tab, int index) {
			if (_items == null) {
				return null;
			}

			int tabIndex = (int)tab;
			if (tabIndex < 0 || tabIndex >= _items.Count) {
				return null;
			}

			var itemViews = _items[tabIndex];
			if (itemViews == null || index < 0 || index >= itemViews.Count) {
				return null;
			}

			return itemViews[index];
		}

		/// <summary>
		/// Removes every view at fromIndex or beyond, stepping the index back after each removal
		/// because the list gets shorter. For example, with 5 views and fromIndex 3, views 3 and 4
		/// are destroyed.
		/// </summary>
		void RemoveItemViewRange(ShopItemsContainer.TabShopType tabType, int fromIndex) {
			var ideItemViews = _items[(int)tabType];
			for (int i = fromIndex; i < ideItemViews.Count; i++) {
				if (TryRemoveItem(ideItemViews[i], tabType)) {
					i--;
				}
			}
		}

		/// <summary>
		/// The view's GameObject is destroyed whether or not it was in the tab's list; the return
		/// value only says whether it was removed from that list.
		/// </summary>
		bool TryRemoveItem(ShopItemView shopItem, ShopItemsContainer.TabShopType tabType) {
			if (shopItem == null) {
				return false;
			}

			var isRemoved = false;

			int index = (int)tabType;
			if (_items[index].Contains(shopItem)) {
				isRemoved = true;
				_items[index].Remove(shopItem);
			}

			if (_enableLog) {
				Debug.LogFormat("TryRemoveItem {0} {1}", shopItem.ShopItem.Id, shopItem);
			}

			Destroy(shopItem.gameObject);

			return isRemoved;
		}

		List<ShopItemView> GetTabItems(ShopItemsContainer.TabShopType tabType) {
			int index = (int)tabType;
			return _items[index];
		}

		/// <summary>
		/// Insert needs insertIndex to be between 0 and Count. Afterwards every view in the tab is
		/// given its new position and the list count, so styling that depends on position, such as
		/// the coin presets, is worked out again.
		/// </summary>
		void AddItem(ShopItemView shopItem, ShopItemsContainer.TabShopType tabType, int insertIndex) {
			if (shopItem == null) {
				return;
			}

			int index = (int)tabType;

			shopItem.OnInit();
			shopItem.BuyButtonClicked += OnBuyButtonItemClicked;

			if (_items[index] == null) {
				_items[index] = new List<ShopItemView>();
			}

			_items[index].Insert(insertIndex, shopItem);

			for (int i = 0, count = _items[index].Count; i < count; i++) {
				_items[index][i].SetIndex(i, count);
			}
		}

		/// <summary>
		/// The event payload is not used, which is why OnEnable can pass null.
		/// </summary>
		void OnUpdateUIShop(UpdateUIShop data) {
			if (PermanentSingleton<ShopManager>.Instance.CurrentContainer != null) {
				UpdateItems(PermanentSingleton<ShopManager>.Instance.CurrentContainer);
			}
		}

		ShopTab GetTab(ShopItemsContainer.TabShopType val) {
			return Array.Find(_tabs, curT => { return curT.typeTab == val; });
		}

		void OnClickCloseButton() {
			if (CloseClicked != null) {
				CloseClicked();
			}

			Singleton<WindowController>.Instance.ShowPrevious();
		}

		/// <summary>
		/// Analytics logs the source "Shop" only when the tab actually changes.
		/// </summary>
		void OnTabClicked(ShopTab tab) {
			if (tab != _activeTab) {
				SetActiveTab(tab);
				if (_activeTab != null) {
					PermanentSingleton<AnalyticsController>.Instance.LogStoreOpened(_activeTab.TabName, "Shop", "hard");
				}
			}
		}

		/// <summary>
		/// value is unboxed as a float, so the goldCoins property has to carry a float.
		/// </summary>
		void OnPropertyProfileChanged(IProfileComponent component, string propertyName, object value) {
			if (component is GameCurrencyComponent && propertyName == "goldCoins") {
				_balanceLabel.text = ((float)value).ToString("### ##0.##");
			}
		}

		void OnBuyButtonItemClicked(ShopItemView shopItemView) {
			if (ShopItemClicked != null) {
				ShopItemClicked(shopItemView);
			}
		}

		/// <summary>
		/// If the payable state changes while the offers tab is open, the window switches to the
		/// coins tab; that switch also schedules a refresh.
		/// </summary>
		void OnChangePayble(ChangeStatePayble data) {
			if (_activeTab.typeTab == ShopItemsContainer.TabShopType.Offers) {
				SetActiveTab(GetTab(ShopItemsContainer.TabShopType.Coins));
			} else {
				RefreshTabs();
			}
		}

		void OnChangeStateOffer(OfferChangeState data) {
			var param = (_activeTab.typeTab != ShopItemsContainer.TabShopType.Offers);
			if (param) {
				RefreshTabs();
			}
		}

		void OnRealPurchase(RealPurchaseItem data) {
			RefreshTabs();
		}

		/// <summary>
		/// Groups refreshes together: each call cancels any pending one and schedules OnRefreshTabs
		/// again 0.05 s later, so a burst of events leads to a single rebuild. The call is made by
		/// method name, so renaming OnRefreshTabs breaks it.
		/// </summary>
		void RefreshTabs() {
			CancelInvoke("OnRefreshTabs");
			Invoke("OnRefreshTabs", 0.05f);
		}

		/// <summary>
		/// Shows the offers tab only while the shop manager reports the special tab as active, and
		/// moves to the coins tab if offers was selected when it turns off. It then rebuilds the
		/// views from the last container received.
		/// </summary>
		void OnRefreshTabs() {
			ShopTab offersTab = GetTab(ShopItemsContainer.TabShopType.Offers);
			if (offersTab != null) {
				offersTab.SetVisible(PermanentSingleton<ShopManager>.Instance.IsActiveScpecialTab);

				if (ActiveTab.typeTab == ShopItemsContainer.TabShopType.Offers && PermanentSingleton<ShopManager>.Instance.IsActiveScpecialTab == false) {
					SetActiveTab(GetTab(ShopItemsContainer.TabShopType.Coins));
				}
			}

			if (_container != null) {
				UpdateTabs(_container);
			}
		}
	}
}
