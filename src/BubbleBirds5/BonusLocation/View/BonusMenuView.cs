/*
 * Shows the bonus location's top and bottom bars (energy count and refill timer, gold coin
 * balance, and the location's remaining time) plus buttons that call the handlers given to
 * SetHandlers. Initialize supplies the energy and timer sources and draws everything once. After
 * that, global UpdateEnergy events redraw the energy count and UpdateServerTime events redraw both
 * timers. Listeners are added in OnEnable and removed in OnDisable, so a disabled view gets no
 * updates, and events that arrive before Initialize are ignored because the sources are still
 * unset.
 */
using System;
using BubbleBirds5.BonusLocation.Logic;
using BubbleBirds5.Controller;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.TemporaryItems.Logic;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.Time;

namespace BubbleBirds5.BonusLocation.View
{
    public class BonusMenuView : MonoBehaviour
    {
        [Header("Top")]
        [SerializeField] private UILabel _energyLabel;
        [SerializeField] private UILabel _energyTimeLabel;
        [SerializeField] private UIButton _addEnergyButton;

        [SerializeField] private UILabel _coinsLabel;
        [SerializeField] private UIButton _addCoinsButton;

        [Header("Bottom")]
        [SerializeField] private UILabel _locationTimeLabel;
        [SerializeField] private UIButton _returnButton;

        private IBonusEnergyInfo _energy;
        private ITemporaryItem _timer;
        private Action _onAddEnergy;
        private Action _onAddCoins;
        private Action _onReturn;

        /// <summary>
        /// Guards the event handlers, which can fire as soon as the view is enabled, before
        /// Initialize has set _energy and _timer.
        /// </summary>
        private bool _isInitialized;

        public void Initialize(IBonusEnergyInfo energy, ITemporaryItem timer)
        {
            _energy = energy;
            _timer = timer;
            _isInitialized = true;

            UpdateCoins();
            UpdateEnergy();
            UpdateEnergyTimer();
            UpdateLocationTimer();
        }

        public void SetHandlers(Action onAddEnergy, Action onAddCoins, Action onReturn)
        {
            _onAddEnergy = onAddEnergy;
            _onAddCoins = onAddCoins;
            _onReturn = onReturn;
        }

        private void Awake()
        {
            // Assigning onClick replaces any earlier delegate on these buttons' listeners.
            UIEventListener.Get(_addEnergyButton.gameObject).onClick = OnAddEnergyClicked;
            UIEventListener.Get(_addCoinsButton.gameObject).onClick = OnAddCoinsClicked;
            UIEventListener.Get(_returnButton.gameObject).onClick = OnReturnClicked;
        }

        private void OnEnable()
        {
            GEvents.AddListener<GE_BonusLocation.UpdateEnergy>(OnChangeEnergy);
            GEvents.AddListener<GE_Common.UpdateServerTime>(OnChangeTime);
        }

        private void OnDisable()
        {
            GEvents.RemoveListener<GE_BonusLocation.UpdateEnergy>(OnChangeEnergy);
            GEvents.RemoveListener<GE_Common.UpdateServerTime>(OnChangeTime);
        }

        private void OnAddEnergyClicked(GameObject obj)
        {
            // Clicks before SetHandlers, or with a null handler, do nothing.
            if (_onAddEnergy != null)
            {
                _onAddEnergy();
            }
        }

        private void OnAddCoinsClicked(GameObject obj)
        {
            if (_onAddCoins != null)
            {
                _onAddCoins();
            }
        }

        private void OnReturnClicked(GameObject obj)
        {
            if (_onReturn != null)
            {
                _onReturn();
            }
        }

        private void OnChangeEnergy(GE_BonusLocation.UpdateEnergy e)
        {
            if (_isInitialized)
            {
                UpdateEnergy();
            }
        }

        private void OnChangeTime(GE_Common.UpdateServerTime e)
        {
            if (_isInitialized)
            {
                UpdateEnergyTimer();
                UpdateLocationTimer();
            }
        }

        public void UpdateCoins()
        {
            // Reads the goldCoins balance from the profile and pads it to at least two digits, so
            // 5 shows as "05" and 123 as "123"; no event here calls this, so coins are redrawn
            // only by Initialize or an outside call.
            _coinsLabel.text = PermanentSingleton<ProfileController>.Instance.Current.Currency.GetCurrency("goldCoins").Value.ToString("00");
        }

        private void UpdateEnergy()
        {
            _energyLabel.text = _energy.CurrentValue.ToString("D");
        }

        private void UpdateEnergyTimer()
        {
            if (_energy.IsFull)
            {
                _energyTimeLabel.text = I2.Loc.ScriptLocalization.Get("CommonView/Full");
            }
            else
            {
                var t = _energy.TimeToRestoring;
                // Only the Minutes and Seconds parts of the TimeSpan are formatted, so 4 minutes 7
                // seconds shows as 04:07.
                _energyTimeLabel.text = string.Format("{0:00}:{1:00}", t.Minutes, t.Seconds);
            }
        }

        private void UpdateLocationTimer()
        {
            var time = _timer.RemainTime;
            // 2 is passed to TimeHelper.GetLocalizeTime along with the seconds left.
            _locationTimeLabel.text = TimeHelper.GetLocalizeTime(time.TotalSeconds, 2);
        }
    }
}
