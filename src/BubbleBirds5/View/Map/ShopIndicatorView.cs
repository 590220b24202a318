/*
 * Drives the map's top bar, which shows energy, the gold coin balance and location stars. Awake
 * caches the unlimited-lives item, wires the two add buttons and records the panel's starting
 * depth. OnEnable subscribes to global events and fills every label once, and OnDisable removes
 * the same subscriptions. Energy changes rerun UpdateStateEnergy, which sets the unlimited sprite,
 * the energy count, the refill timer and the button twitch animations, while server time updates
 * refresh only the timer. Clicks on the add buttons are passed on as the AddEnergyButtonClicked
 * and AddCurrencyButtonClicked events for other code to handle.
 */
using System;
using I2.Loc;
using CalveVel.Helpers.Singleton;
using Assets.Scripts.CardsScreen.Controller;
using Assets.Scripts.CardsScreen.DataBase;
using Assets.Scripts.CardsScreen.Model;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Permanents;
using BubbleBirds5.Energy.Logic;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Model.Permanents;
using BubbleBirds5.Model.Profile;
using BubbleBirds5.TemporaryItems.Logic;
using CalveVel.Helpers.Time;
using BubbleBirds5.View.Animation;
using UnityEngine;

namespace BubbleBirds5.View.Map
{
	public class ShopIndicatorView : MonoBehaviour
	{
		private const int STARS_MAX = 60;

		[SerializeField]
		private UILabel _energyLabel;

		[SerializeField]
		private UILabel _energyTimeLabel;

		[SerializeField]
		private UIButton _addEnergyButton;

		[SerializeField]
		private ButtonAnimator _addEnergyButtonAnimator;

		[SerializeField]
		private UILabel _currencyLabdel;

		[SerializeField]
		private UIButton _addCurrencyButton;

		[SerializeField]
		private ButtonAnimator _addCurrencyButtonAnimator;

		[SerializeField]
		private UILabel _starsLabel;

		[SerializeField]
		private GameObject _unlimSprite;

		[SerializeField]
		private UIPanel _panel;

		/// <summary>
		/// Depth restored when the main panel is shown again; it stays 2 when no panel is assigned,
		/// which is the same depth used while the panel is hidden.
		/// </summary>
		private int _startDepthPanel = 2;

		private int _energy;

		/// <summary>
		/// Cached in Awake, which Unity runs before OnEnable, so UpdateEnergyTimer can read it from
		/// the first refresh on.
		/// </summary>
		private ITemporaryItem _energyTemporary;

		private float _currency;

		public event Action AddEnergyButtonClicked;

		public event Action AddCurrencyButtonClicked;

		/// <summary>
		/// Setting the value also rewrites the label; the custom format treats the space as a
		/// literal gap, so 12345 shows as "12 345".
		/// </summary>
		private float Currency
		{
			get
			{
				return this._currency;
			}
			set
			{
				this._currency = value;
				this._currencyLabdel.text = this._currency.ToString("### ##0");
			}
		}

		private void UpdateStarsLabel(int currentCount, int totalCount)
		{
			if (this._starsLabel != null)
			{
				this._starsLabel.text = string.Format("{0} / {1}", currentCount, totalCount);
			}
		}

		private void Awake()
		{
			this._energyTemporary = PermanentSingleton<PermanentController>.Instance.GetTemporaryItem(PermanentType.UnlimLives);
			if (this._addEnergyButton != null)
			{
				// Assigning onClick replaces any handler already on this listener rather than
				// adding to it.
				UIEventListener.Get(this._addEnergyButton.gameObject).onClick = new UIEventListener.VoidDelegate(this.OnAddEnergyButtonClicked);
			}
			if (this._addCurrencyButton != null)
			{
				UIEventListener.Get(this._addCurrencyButton.gameObject).onClick = new UIEventListener.VoidDelegate(this.OnAddCurencyButtonClicked);
			}
			if (this._panel != null)
			{
				// Remembers the depth set in the inspector so OnChangeShowPanel can put it back.
				this._startDepthPanel = this._panel.depth;
			}
		}

		private void OnEnable()
		{
			// Each AddListener here has a matching RemoveListener in OnDisable; the labels are
			// refilled on every enable, so they are current whenever the bar reappears.
			GEvents.AddListener<GE_Common.ChangeActiveBtnMainPanel>(new BubbleBirds5.Events.EventsManager<GlobalEvent>.EventDelegate<GE_Common.ChangeActiveBtnMainPanel>(this.OnChangeActiveBtnMainPanel));
			GEvents.AddListener<GE_Common.ChangeShowMainPanel>(new BubbleBirds5.Events.EventsManager<GlobalEvent>.EventDelegate<GE_Common.ChangeShowMainPanel>(this.OnChangeShowPanel));
			GEvents.AddListener<GE_Profile.UpdateEnergy>(new BubbleBirds5.Events.EventsManager<GlobalEvent>.EventDelegate<GE_Profile.UpdateEnergy>(this.OnChangeEnergy));
			GEvents.AddListener<GE_Common.UpdateServerTime>(new BubbleBirds5.Events.EventsManager<GlobalEvent>.EventDelegate<GE_Common.UpdateServerTime>(this.OnUpdateTime));
			GEvents.AddListener<GE_Shop.RealPurchaseItem>(new BubbleBirds5.Events.EventsManager<GlobalEvent>.EventDelegate<GE_Shop.RealPurchaseItem>(this.OnRealRurchase));
			// Finds the location that holds the current level and reads that location's star
			// total.
			int levelNumber = CalveVel.Helpers.Singleton.PermanentSingleton<LevelController>.Instance.CurrentLevel.LevelNumber;
			LocationStaticData locationStaticDataByLevel = LocationDataBase.Instance.GetLocationStaticDataByLevel(levelNumber);
			ILocationModel locationModel = LocationFactory.CreateLocationModel(locationStaticDataByLevel);
			int totalStarsOnLocation = locationModel.TotalStarsOnLocation;
			// Shows the location's star total over a fixed 60, for example 42 / 60.
			this.UpdateStarsLabel(totalStarsOnLocation, 60);
			this.RefreshCurrency();
			this.UpdateStateEnergy();
		}

		private void OnDisable()
		{
			GEvents.RemoveListener<GE_Common.ChangeActiveBtnMainPanel>(new BubbleBirds5.Events.EventsManager<GlobalEvent>.EventDelegate<GE_Common.ChangeActiveBtnMainPanel>(this.OnChangeActiveBtnMainPanel));
			GEvents.RemoveListener<GE_Common.ChangeShowMainPanel>(new BubbleBirds5.Events.EventsManager<GlobalEvent>.EventDelegate<GE_Common.ChangeShowMainPanel>(this.OnChangeShowPanel));
			GEvents.RemoveListener<GE_Profile.UpdateEnergy>(new BubbleBirds5.Events.EventsManager<GlobalEvent>.EventDelegate<GE_Profile.UpdateEnergy>(this.OnChangeEnergy));
			GEvents.RemoveListener<GE_Common.UpdateServerTime>(new BubbleBirds5.Events.EventsManager<GlobalEvent>.EventDelegate<GE_Common.UpdateServerTime>(this.OnUpdateTime));
			GEvents.RemoveListener<GE_Shop.RealPurchaseItem>(new BubbleBirds5.Events.EventsManager<GlobalEvent>.EventDelegate<GE_Shop.RealPurchaseItem>(this.OnRealRurchase));
		}

		private void OnRealRurchase(GE_Shop.RealPurchaseItem data)
		{
			this.RefreshCurrency();
		}

		private void RefreshCurrency()
		{
			Profile current = PermanentSingleton<ProfileController>.Instance.Current;
			if (current != null)
			{
				// Reads the goldCoins balance; with no current profile the label keeps its
				// previous value.
				this.Currency = (float)current.Currency.GetCurrency("goldCoins").Value;
			}
		}

		private void UpdateStateEnergy()
		{
			// Unlimited lives hide the add-energy button and the energy count and show the
			// unlimited sprite instead; the timer and animations are then refreshed from the same
			// state.
			bool unlimitedLives = PermanentSingleton<PermanentController>.Instance.IsActive(PermanentType.UnlimLives);
			NGUITools.SetActive(this._unlimSprite, unlimitedLives);
			if (this._addEnergyButton != null)
			{
				NGUITools.SetActive(this._addEnergyButton.gameObject, !unlimitedLives);
			}
			if (unlimitedLives)
			{
				this._energyLabel.text = string.Empty;
			}
			else
			{
				this._energyLabel.text = PermanentSingleton<EnergyController>.Instance.Energy.ToString("D");
			}
			this.UpdateEnergyTimer();
			this.AnimEnergy();
		}

		private void UpdateEnergyTimer()
		{
			if (this._energyTimeLabel != null)
			{
				// At 5 or more energy the label shows the unlimited-lives time left while that
				// item is active, and the localized Full text otherwise; below 5 it counts down
				// RemainingTimeAddEnergy.
				if (PermanentSingleton<EnergyController>.Instance.Energy >= 5)
				{
					if (this._energyTemporary.IsActive)
					{
						this._energyTimeLabel.text = TimeManager.GetHourTimer(this._energyTemporary.RemainTime.TotalSeconds, 3);
					}
					else
					{
						this._energyTimeLabel.text = ScriptLocalization.Get("CommonView/Full");
					}
				}
				else
				{
					this._energyTimeLabel.text = TimeManager.GetHourTimer(PermanentSingleton<EnergyController>.Instance.RemainingTimeAddEnergy.TotalSeconds, 3);
				}
			}
		}

		private void AnimEnergy()
		{
			// With 5 or more energy only the currency button twitches; below 5 both twitch, each
			// stopped first so its animation restarts, and the currency button gets 2.5 instead of
			// 0.5 as its first argument.
			if (PermanentSingleton<EnergyController>.Instance.Energy >= 5)
			{
				if (this._addEnergyButtonAnimator != null)
				{
					this._addEnergyButtonAnimator.Stop();
				}
				if (this._addCurrencyButtonAnimator != null)
				{
					this._addCurrencyButtonAnimator.Play("Twitch", 0.5f, 5f);
				}
			}
			else
			{
				if (this._addEnergyButtonAnimator != null)
				{
					this._addEnergyButtonAnimator.Stop();
					this._addEnergyButtonAnimator.Play("Twitch", 0.5f, 5f);
				}
				if (this._addCurrencyButtonAnimator != null)
				{
					this._addCurrencyButtonAnimator.Stop();
					this._addCurrencyButtonAnimator.Play("Twitch", 2.5f, 5f);
				}
			}
		}

		private void OnChangeShowPanel(GE_Common.ChangeShowMainPanel data)
		{
			if (this._panel != null)
			{
				// A hidden main panel drops this bar to depth 2, and a shown one restores the
				// depth read in Awake; Refresh applies the new depth.
				this._panel.depth = ((!data.isShow) ? 2 : this._startDepthPanel);
				this._panel.Refresh();
			}
		}

		private void OnChangeActiveBtnMainPanel(GE_Common.ChangeActiveBtnMainPanel e)
		{
			this.SetActiveStateTopViewBtn(e.isActive);
		}

		private void OnChangeEnergy(GE_Profile.UpdateEnergy data)
		{
			this.UpdateStateEnergy();
		}

		private void OnUpdateTime(GE_Common.UpdateServerTime data)
		{
			this.UpdateEnergyTimer();
		}

		/// <summary>
		/// Shows or hides both add buttons together, which can override the add-energy visibility
		/// set by UpdateStateEnergy until the next energy update.
		/// </summary>
		private void SetActiveStateTopViewBtn(bool val)
		{
			if (this._addEnergyButton != null)
			{
				NGUITools.SetActive(this._addEnergyButton.gameObject, val);
			}
			if (this._addCurrencyButton != null)
			{
				NGUITools.SetActive(this._addCurrencyButton.gameObject, val);
			}
		}

		/// <summary>
		/// Raises AddEnergyButtonClicked only when it has subscribers; the clicked GameObject is
		/// ignored.
		/// </summary>
		private void OnAddEnergyButtonClicked(GameObject obj)
		{
			if (this.AddEnergyButtonClicked != null)
			{
				this.AddEnergyButtonClicked();
			}
		}

		private void OnAddCurencyButtonClicked(GameObject obj)
		{
			if (this.AddCurrencyButtonClicked != null)
			{
				this.AddCurrencyButtonClicked();
			}
		}
	}
}
