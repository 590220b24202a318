/*
 * Runs the map's top bar: the energy count or an unlimited-lives marker with a timer, currency,
 * stars, and two add buttons re-exposed as C# events. Awake caches the unlimited-lives temporary
 * item and the panel's depth and wires the clicks. OnEnable subscribes to energy, server-time and
 * main-panel events and refreshes energy, and OnDisable unsubscribes. An energy of 5 or more
 * counts as full for both the timer text and the button animations. The panel drops to depth 2
 * while the main panel is hidden and returns to its Awake depth when the main panel is shown.
 */
using System;
using I2.Loc;
using UnityEngine;
using CalveVel.Helpers.Time;
using BubbleBirds5.Controller.Permanents;
using BubbleBirds5.Energy.Logic;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Model.Permanents;
using BubbleBirds5.View.Animation;

namespace BubbleBirds5.View.Map
{
	public class MapTopView : MonoBehaviour
	{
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

		//--data--
		private int _energy = 0;
		/// <summary>
		/// Cached in Awake. Its remaining time is shown in the timer while energy is full and the
		/// item is active.
		/// </summary>
		private BubbleBirds5.TemporaryItems.Logic.ITemporaryItem _energyTemporary;
		private float _currency = 0;
		/// <summary>
		/// Fallback of 2 is used when no panel is assigned. Otherwise Awake replaces it with the
		/// panel's initial depth.
		/// </summary>
		private int _startDepthPanel = 2;
		//Action for button clicked event
		public event Action AddEnergyButtonClicked;
		//Action for button clicked event
		public event Action AddCurrencyButtonClicked;

		//--props--
		public float Currency
		{
			get{ return _currency;}
			set{ 
				_currency = value;
				// The space in the format is a literal group separator and the fraction is rounded
				// away. For example, 1234 displays as "1 234".
				_currencyLabdel.text = _currency.ToString("### ##0");
			}
		}

		public void UpdateStarsLabel(int currentCount, int totalCount)
		{
			// The stars label is optional, and the update is skipped when it is not assigned.
			if(_starsLabel!=null)	
				_starsLabel.text = string.Format("{0} / {1}", currentCount, totalCount);
		}

		//--callbacks--
		void Awake()
		{
			_energyTemporary = PermanentController.Instance.GetTemporaryItem(PermanentType.UnlimLives);
			// Assigns onClick rather than adding to it, so any handler previously set on these
			// buttons' listeners is replaced.
			UIEventListener.Get(_addEnergyButton.gameObject).onClick = OnAddEnergyButtonClicked;
			UIEventListener.Get(_addCurrencyButton.gameObject).onClick = OnAddCurencyButtonClicked;
			if(_panel!=null)
				_startDepthPanel = _panel.depth;
		}

		void OnEnable()
		{
			GEvents.AddListener<GE_Common.ChangeActiveBtnMainPanel> (OnChangeActiveBtnMainPanel);
			GEvents.AddListener<GE_Common.ChangeShowMainPanel>(OnChangeShowPanel);
			GEvents.AddListener<GE_Profile.UpdateEnergy>(OnChangeEnergy);
			GEvents.AddListener<GE_Common.UpdateServerTime>(OnUpdateTime);

			UpdateStateEnergy();
		}

		void OnDisable()
		{
			GEvents.RemoveListener<GE_Common.ChangeActiveBtnMainPanel> (OnChangeActiveBtnMainPanel);
			GEvents.RemoveListener<GE_Common.ChangeShowMainPanel>(OnChangeShowPanel);
			GEvents.RemoveListener<GE_Profile.UpdateEnergy>(OnChangeEnergy);
			GEvents.RemoveListener<GE_Common.UpdateServerTime>(OnUpdateTime);
		}

		//---
		private void UpdateStateEnergy()
        {
            // With unlimited lives active, the add-energy button is hidden and the count is
            // blanked. The timer and animations are still refreshed below.
            bool isUnlimActive = PermanentController.Instance.IsActive(PermanentType.UnlimLives);

            NGUITools.SetActive(_unlimSprite, isUnlimActive);
            NGUITools.SetActive(_addEnergyButton.gameObject, !isUnlimActive);

            if (isUnlimActive)
                _energyLabel.text = string.Empty;
            else
                _energyLabel.text = EnergyController.Instance.Energy.ToString("D");

            UpdateEnergyTimer();
            AnimEnergy();
        }

        private void UpdateEnergyTimer()
        {
            if (_energyTimeLabel != null)
            {
                // 5 is the full threshold. At full energy the label shows the unlimited item's
                // remaining hours if it is active, else "Full". Below 5 it shows the time until
                // the next energy is added.
                if(EnergyController.Instance.Energy >= 5)
                {
                    if (_energyTemporary.IsActive)
                    {
                        _energyTimeLabel.text = TimeManager.GetHourTimer(_energyTemporary.RemainTime.TotalSeconds, TimeFragment.Hour);
                    }else
                    {
                        _energyTimeLabel.text = ScriptLocalization.Get("CommonView/Full");
                    }
                }
                else
                	_energyTimeLabel.text = TimeManager.GetHourTimer(EnergyController.Instance.RemainingTimeAddEnergy.TotalSeconds, TimeFragment.Hour);
            }
        }

        /// <summary>
        /// Example: energy 3 restarts the energy button's twitch with 0.5 and the currency button's
        /// with 2.5. Energy 5 stops the energy button and plays the currency twitch with 0.5,
        /// without a Stop first.
        /// </summary>
        private void AnimEnergy()
        {
            if (EnergyController.Instance.Energy >= 5)
            {
                if (_addEnergyButtonAnimator != null)
                    _addEnergyButtonAnimator.Stop();

                if (_addCurrencyButtonAnimator != null)
                    _addCurrencyButtonAnimator.Play("Twitch", 0.5f, 5f);
            }
            else
            {
                if (_addEnergyButtonAnimator != null)
                {
                    _addEnergyButtonAnimator.Stop();
                    _addEnergyButtonAnimator.Play("Twitch", 0.5f, 5f);
                }

                if (_addCurrencyButtonAnimator != null)
                {
                    _addCurrencyButtonAnimator.Stop();
                    _addCurrencyButtonAnimator.Play("Twitch", 2.5f, 5f);
                }
            }
        }

		void OnChangeShowPanel(GE_Common.ChangeShowMainPanel data)
		{
			if(_panel!=null)
			{
                // Hidden main panel gives depth 2, and shown restores the depth captured in Awake.
                // Refresh applies the new depth.
                _panel.depth = !data.isShow ? 2 : _startDepthPanel;
				_panel.Refresh();
			}
		}
		void OnChangeActiveBtnMainPanel (GE_Common.ChangeActiveBtnMainPanel e)
        {
			SetActiveStateTopViewBtn (e.isActive);
        }
		void OnChangeEnergy(GE_Profile.UpdateEnergy data)
        {
			UpdateStateEnergy ();
        }
        void OnUpdateTime(GE_Common.UpdateServerTime data)
        {
            UpdateEnergyTimer();
        }

        bool CanShowEnergyBtn()
        {
			// The energy button may appear only while unlimited lives are inactive.
			bool isUnlimActive = PermanentController.Instance.IsActive(PermanentType.UnlimLives);
			return !isUnlimActive;
		}
		void SetActiveStateTopViewBtn (bool val) {
			// The currency button follows the event flag alone. The energy button also requires
			// CanShowEnergyBtn.
			NGUITools.SetActive(_addEnergyButton.gameObject, CanShowEnergyBtn() && val);
			NGUITools.SetActive(_addCurrencyButton.gameObject, val);
		}

		//--callbacks--
		void OnAddEnergyButtonClicked(GameObject obj)
		{
			// Null when nothing has subscribed, in which case the click is ignored.
			if(AddEnergyButtonClicked!=null)
			{
				AddEnergyButtonClicked();
			}
		}
		
		void OnAddCurencyButtonClicked(GameObject obj)
		{
			if(AddCurrencyButtonClicked!=null)
			{
				AddCurrencyButtonClicked();
			}
		}
	}
}
