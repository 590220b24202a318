/*
 * Runs the popup that sells extra moves. Show picks the normal or offer panel by bomb count, opens
 * the popup and then fills the chosen panel. Both panels share one events manager, and their
 * clicks return to the listeners registered in Awake. Each listener plays a tap sound and raises
 * the matching public event. The popup tracks whether it is fully open so that the back button
 * acts only then.
 */
using System;
using BubbleBirds5.Events;
using BubbleBirds5.RewardVideo.Controller;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.Game.Tutorial;
using BubbleBirds5.ABTest;
using BubbleBirds5.Settings;
using UnityEngine;


namespace BubbleBirds5.View.Game
{
	public class ExtraBirdsView : CalveVel.View.Popups.PopupAnimated
	{
		/// <summary>
		/// Base type for the popup's internal click events; the three subclasses below stand for
		/// the buy, ads and close actions.
		/// </summary>
		public class EventExtraBirds : EventBase
		{
		}

		public class CloseView : EventExtraBirds
		{
		}

		public class BirdsByAds : EventExtraBirds
		{
		}

		public class BuyBirds : EventExtraBirds
		{
		}

		public event Action BuyButtonClicked;
		public event Action FreeBoostButtonClicked;
		public event Action CloseButtonClicked;

		[SerializeField] protected ExtraBirdsStateBase _stateNormal;
		[SerializeField] protected ExtraBirdsStateBase _stateOffer;
		[SerializeField] private UILabel _lbCoins;

		private ExtraBirdsStateBase _curStateView;

		protected ExtraBirdsStateBase CurrentState
		{
			get { return _curStateView; }
			set { _curStateView = value; }
		}

		protected int NumberBombs { get; private set; }


		EventsManager<EventExtraBirds> _eventsManager = 
			new EventsManager<EventExtraBirds>();

		protected EventsManager<EventExtraBirds> EventsManager
		{
			get { return _eventsManager; }
		}

		public UIButton BuyButton
		{
			// Before any state has been chosen, the normal panel's buy button is returned.
			get { return _curStateView != null ? _curStateView.BuyButton : _stateNormal.BuyButton; }
		}

		private int _cost;

		public int Cost
		{
			get { return _cost; }
			private set { _cost = value; }
		}

		private int _number;

		public int Number
		{
			get { return _number; }
			private set { _number = value; }
		}

		/// <summary>
		/// Set in AfterShow and cleared in AfterHide; the back button is ignored while it is false.
		/// </summary>
		private bool _isOpened;

        private bool _enableLog;

        public override void OnBackButtonClicked()
        {
			// The back button acts as the close button unless UI input is blocked or the popup is
			// not fully open.
			if (GameplaySettings.Common.IsBlockedUI || !_isOpened)
				return;
            CloseButtonOnClick(null);

        }

		public override void AfterHide()
		{
			base.AfterHide();
			NGUITools.SetActive(this.gameObject, false);
			// Restores the close button in case BeforeShow hid it for the tutorial.
			SetActiveCloseBtn(true);
			_isOpened = false;
		}

		public override void AfterShow()
		{
			_isOpened = true;
			base.AfterShow();
		}

		public override void BeforeShow()
		{
			var tutor = Singleton<GameTutorialController>.Instance.GetTutorial<TutorialBuyAddBird>();
			// While the buy tutorial can start, the close button is hidden.
			if (tutor != null && tutor.IsCanStart)
				SetActiveCloseBtn(false);
			_lbCoins.text =
				PermanentSingleton<RewardApplyController>.Instance.GetCurrentNumberReward(TypeReward.Coins)
															.ToString();
			NGUITools.SetActive(this.gameObject, true);
		}

		public void Show(int cost, int numberMoves, int numberBombs, bool showAdsBtn)
		{
			Number = numberMoves;
			Cost = cost;
			NumberBombs = numberBombs;
			// UpdateStates must run before Show() so that _curStateView is set when BeforeShow
			// hides the close button.
			UpdateStates();
			// Any bomb count above zero adds that many bombs as a bonus reward.
			var addReward = numberBombs <= 0 ? null : new BaseReward(TypeReward.Bomb, numberBombs);
			Show();
			_curStateView.SetState(cost, numberMoves, addReward, showAdsBtn);
		}

		/// <summary>
		/// Any bomb count above zero switches to the offer variant.
		/// </summary>
		protected virtual void UpdateStates()
		{
			_curStateView = NumberBombs <= 0 ? _stateNormal : _stateOffer;
			NGUITools.SetActive(_stateOffer.gameObject, _stateOffer == _curStateView);
			NGUITools.SetActive(_stateNormal.gameObject, _stateNormal == _curStateView);
		}

		protected virtual void InitSpecificSettings()
		{
			_stateOffer.Init(_eventsManager);
			_stateNormal.Init(_eventsManager);
		}

		private void SetActiveCloseBtn(bool val)
		{
			_curStateView.SetActiveCloseBtn(val);
			// The normal panel is updated as well, so its close button follows even when the offer
			// panel is current.
			_stateNormal.SetActiveCloseBtn(val);
		}

		private void Awake()
		{
			_eventsManager.AddListener<BuyBirds>(BuyButtonOnClick);
			_eventsManager.AddListener<BirdsByAds>(FreeBoostButtonOnClick);
			_eventsManager.AddListener<CloseView>(CloseButtonOnClick);
			// Gives both panels the shared events manager, which connects their clicks to the
			// listeners above.
			InitSpecificSettings();
		}

		void CheckShowAdsBtn(Action<bool> onComplete)
		{
			// The ads button is offered only when the A/B flag allows it, no buy tutorial can
			// start and a rewarded video reports ready. onComplete receives the result, possibly
			// later from the video check callback.
			bool isShowBtnAds = ABTestController.Parametres.IsShowBtnAdsForExtraBirds;
			if (isShowBtnAds)
			{
				var tutorialBuy = Singleton<GameTutorialController>.Instance.GetTutorial<TutorialBuyAddBird>();
				if (tutorialBuy != null)
					isShowBtnAds = !tutorialBuy.IsCanStart;
			}

			if (isShowBtnAds)
			{
				PermanentSingleton<RewardVideoController>.Instance.CheckStateVideoAds(delegate(RewardVideoController.AdState val)
				{
					var isShowAds = val == RewardVideoController.AdState.ready;
					if (onComplete != null)
						onComplete(isShowAds);
				});
			}
			else
			{
				if (onComplete != null)
					onComplete(false);
			}
		}

		private void BuyButtonOnClick(BuyBirds data)
		{
			PermanentSingleton<AudioManager>.Instance.PlayEffect(AudioManager.ClipType.TapButton);

			if (BuyButtonClicked != null)
				BuyButtonClicked();
		}

		private void FreeBoostButtonOnClick(BirdsByAds data)
		{
			PermanentSingleton<AudioManager>.Instance.PlayEffect(AudioManager.ClipType.TapButton);

			if (FreeBoostButtonClicked != null)
				FreeBoostButtonClicked();
		}

		private void CloseButtonOnClick(CloseView data)
		{
			PermanentSingleton<AudioManager>.Instance.PlayEffect(AudioManager.ClipType.TapButton);
			if (CloseButtonClicked != null)
				CloseButtonClicked();
		}
	}
}
