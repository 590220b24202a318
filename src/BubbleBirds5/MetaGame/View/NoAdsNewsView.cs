/*
 * A popup that offers the no-ads purchase. Init does nothing unless the ad controller says the
 * no-ads view is needed. Otherwise it wires the buttons and, if the auto-show conditions hold,
 * registers with the show queue. When the queue calls back, a suppression timer starts and the
 * popup is shown. Hiding marks the queue item complete, and OK opens the shop.
 */
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.Offers.Logic;
using BubbleBirds5.Queue;
using BubbleBirds5.TimerItems.Logic;
using UnityEngine;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using CalveVel.Model.Shop;
using CalveVel.View.Popups;

namespace BubbleBirds5.MetaGame.View {
	public class NoAdsNewsView : PopupCustom {
		[SerializeField] UIButton _btnOk;
		[SerializeField] UIButton _btnClose;

		TimerItem TimerStopAutoShow {
			get { return PermanentSingleton<TimerItemsController>.Instance.GetTimerItem("StopAutoShowABTestNews"); }
		}

		/// <summary>
		/// Auto-show needs no active offers, a last level number above 5, and a user who is not
		/// payable. Note that isUserPayble holds the negated value. Auto-show is also blocked while
		/// the StopAutoShowABTestNews timer is in its waiting state.
		/// </summary>
		bool IsShowNewsAuto {
			get
			{
				bool beIsExistOffers = PermanentSingleton<OffersController>.Instance.IsExistActiveOffers();
				bool IsLvlBeOk = PermanentSingleton<ProfileController>.Instance.Current.GetProgress().GetLastLevelProgress().LevelNumber > 5;
				bool isUserPayble = !PermanentSingleton<ShopManager>.Instance.IsUserPayable;
				bool result = !beIsExistOffers && IsLvlBeOk && isUserPayble;

				if (result && TimerStopAutoShow != null && TimerStopAutoShow.CurState == StateItem.waiting) {
					result = false;
				}
				return result;
			}
		}


		public override void Init() {
			// When the view is not needed, this returns before the buttons are wired and before
			// base.Init runs.
			if (!PermanentSingleton<ADController>.Instance.NeedShowViewNoAds) {
				return;
			}

			_btnOk.onClick.Add(new EventDelegate(OnClickOk));
			_btnClose.onClick.Add(new EventDelegate(OnClickClose));

			if (IsShowNewsAuto) {
				// Queued under a fixed key with priority 5. The same key is completed in
				// BeforeHide.
				PermanentSingleton<ShowQueueController>.Instance.RegisterItem("keyQueueTestAdsNews", OnNeedShowWindow, 5);
			}
			base.Init();
		}

		public override void BeforeShow() {
			base.BeforeShow();
			NGUITools.SetActive(gameObject, true);
		}

		public override void BeforeHide() {
			// Runs on every hide, whether the popup came from the queue or was shown another way.
			PermanentSingleton<ShowQueueController>.Instance.CompletedItem("keyQueueTestAdsNews");
			base.BeforeHide();
		}

		private void OnNeedShowWindow(object data) {
			PopupParameters parameters = data as PopupParameters;
			// The timer restarts on each queued show. While it is waiting, IsShowNewsAuto is
			// false, so later Init calls skip queue registration.
			PermanentSingleton<TimerItemsController>.Instance.AddTimerItem("StopAutoShowABTestNews", BubbleBirds5.Settings.GameplaySettings.NoAdsSettings.timerStopAutoShowNoAds);
			Show(parameters);
		}

		void OnClickOk() {
			ShopViewController shopController = Singleton<ShopViewController>.Instance;
			shopController.Show("ABTestNews", new ShopViewController.ShowParameteres {
				ShowPriority = 5,
				showTab = ShopItemsContainer.TabShopType.none
			});
			Hide();
		}

		void OnClickClose() {
			Hide();
		}
	}
}
