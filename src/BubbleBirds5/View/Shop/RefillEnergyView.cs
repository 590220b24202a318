/*
 * A popup that shows the player's lives, a refill countdown and a currency count, and reports its
 * three buttons to listeners as events. Awake connects each button to a private handler that
 * raises CloseButtonClicked, BuyButtonClicked or AskFriednsButtonClicked, and the close handler
 * also hides the popup. Show fills in the currency and reads the current energy from the
 * EnergyController singleton through SetLivesCount, which decides which widgets are visible. It
 * then shows the popup and logs a store-opened analytics event only if the buy button ended up
 * active. SetTime is called separately to update the countdown text.
 */
namespace BubbleBirds5.View.Shop
{
	using System;
	using UnityEngine;
	using CalveVel.Helpers.Time;
	using CalveVel.View.Popups;

	public class RefillEnergyView : PopupAnimated
	{
		[SerializeField]
		private UIButton _askFriendsButton;

		[SerializeField]
		private UIButton _buyButton;

		[SerializeField]
		private UILabel _currencyCountLabel;

		public event Action CloseButtonClicked;

		public event Action BuyButtonClicked;

		public event Action AskFriednsButtonClicked;

		/// <summary>
		/// Turns clickability on or off without changing visibility; SetLivesCount decides
		/// separately whether the buy button is shown at all.
		/// </summary>
		public bool EnableBuy
		{
			get
			{
				return _buyButton.isEnabled;
			}

			set
			{
				_buyButton.isEnabled = value;
			}
		}

		[SerializeField]
		private UIButton _closeButton;

		[SerializeField]
		private UILabel _timeLabel;

		[SerializeField]
		private UILabel _livesLabel;

		[SerializeField]
		private UIWidget _timeBlock;

		[SerializeField]
		private UIWidget _hearts;

		[SerializeField]
		private UILabel _messageLabel;

		private void Awake()
		{
			_buyButton.onClick.Add(new EventDelegate(BuyButtonOnClick));
			_askFriendsButton.onClick.Add(new EventDelegate(AskFriendsButtonOnClick));
			_closeButton.onClick.Add(new EventDelegate(CloseButtonOnClick));
		}

		private void BuyButtonOnClick()
		{
			if (BuyButtonClicked != null)
			{
				BuyButtonClicked();
			}
		}

		private void AskFriendsButtonOnClick()
		{
			if (AskFriednsButtonClicked != null)
			{
				AskFriednsButtonClicked();
			}
		}

		/// <summary>
		/// Listeners are notified before Hide runs, so they react while the popup is still open.
		/// </summary>
		private void CloseButtonOnClick()
		{
			if (CloseButtonClicked != null)
			{
				CloseButtonClicked();
			}

			Hide();
		}

		/// <summary>
		/// The label gets the total seconds, fractions included, so a TimeSpan of 90 seconds passes
		/// 90.0.
		/// </summary>
		public void SetTime(TimeSpan time)
		{
			_timeLabel.text = TimeManager.GetHourTimer(time.TotalSeconds, 3);
		}

		/// <summary>
		/// SetLivesCount runs before the analytics check because that check reads the buy button's
		/// active state. For example, 0 lives activates the button, so the event is logged as
		/// "Game" when the current scene name equals "(xHD) Game" and as "Map" otherwise.
		/// </summary>
		public void Show(int currency, string source)
		{
			_currencyCountLabel.text = currency.ToString("D");
			SetLivesCount(CalveVel.Helpers.Singleton.PermanentSingleton<Energy.Logic.EnergyController>.Instance.Energy);

			base.Show();

			if (NGUITools.GetActive(_buyButton.gameObject))
			{
				CalveVel.Helpers.Singleton.PermanentSingleton<global::Controller.AnalyticsController>.Instance.LogStoreOpened("Energy", CalveVel.Helpers.Singleton.PermanentSingleton<CalveVel.Controller.NavigationManager>.Instance.CurrentScene == "(xHD) Game" ? "Game" : "Map", "soft");
			}
		}

		public void SetLivesCount(int lives)
		{
			// Returns without changing anything if the object has been destroyed (Unity's Equals
			// treats a destroyed object as null) or any needed widget is unassigned.
			if (gameObject.Equals(null) || _livesLabel == null || _hearts == null || _timeBlock == null || _buyButton == null)
			{
				return;
			}

			_livesLabel.text = lives.ToString("D");

			// Five or more lives hides the hearts, timer and buy button; 1 to 4 shows only the
			// timer; 0 shows all three. A negative count matches no branch, so it updates the
			// label and leaves visibility as it was.
			if (lives >= 5)
			{
				NGUITools.SetActive(_hearts.gameObject, false);
				NGUITools.SetActive(_timeBlock.gameObject, false);
				NGUITools.SetActive(_buyButton.gameObject, false);
			}
			else if (lives > 0)
			{
				NGUITools.SetActive(_hearts.gameObject, false);
				NGUITools.SetActive(_timeBlock.gameObject, true);
				NGUITools.SetActive(_buyButton.gameObject, false);
			}
			else if (lives == 0)
			{
				NGUITools.SetActive(_hearts.gameObject, true);
				NGUITools.SetActive(_timeBlock.gameObject, true);
				NGUITools.SetActive(_buyButton.gameObject, true);
			}
		}

		/// <summary>
		/// The object is activated before the show animation starts, so the popup is visible while
		/// it animates.
		/// </summary>
		public override void BeforeShow()
		{
			NGUITools.SetActive(gameObject, true);
		}

		public override void AfterHide()
		{
			// The base hide logic runs first, and the object is deactivated only after it.
			base.AfterHide();
			NGUITools.SetActive(gameObject, false);
		}
	}
}
