/*
 * Wraps a BonusEnergy model for the bonus location, exposing its count, fullness and time to the
 * next restore, and forwarding add, remove and refill requests to it. The model is given
 * ReportChangeEnergy as its change callback, so changes it reports are broadcast as a global
 * UpdateEnergy event carrying the new count. Between Initialize and Destroy, each server time
 * update asks the model to restore energy against the local clock.
 */
using System;
using BubbleBirds5.BonusLocation.Model;
using BubbleBirds5.Controller;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Initializer;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.BonusLocation.Logic
{
    public sealed class BonusEnergyController : IBonusEnergyController, IInitializeItem, IBonusEnergyInfo
    {
        private readonly BonusEnergy _energy;
        private readonly int _refillCost;

        #region Encapsulation properties

        public int CurrentValue
        {
            get { return _energy.Count; }
        }

        public bool IsFull
        {
            get { return _energy.IsFull; }
        }

        public TimeSpan TimeToRestoring
        {
            get
            {
                return _energy.GetRemainingTimeToRestore(DateTime.Now);
            }
        }

        #endregion Encapsulation properties

        #region Public interface

        public BonusEnergyController(int maxEnergy, int refillCost, TimeSpan timeToRestore, IBonusLocationProfile data) 
        {
            // The profile passed in is shared with the model, which reports changes back through
            // ReportChangeEnergy.
            _energy = new BonusEnergy(maxEnergy, timeToRestore, data, ReportChangeEnergy);
            _refillCost = refillCost;
        }

        public void Initialize(Action onComplete)
        {
            GEvents.AddListener<GE_Common.UpdateServerTime>(OnUpdateTime);

            if(onComplete != null)
            {
                // Completion is reported at once, because subscribing to the time event is the
                // only setup needed.
                onComplete();
            }
        }

        public void Destroy()
        {
            GEvents.RemoveListener<GE_Common.UpdateServerTime>(OnUpdateTime);
        }

        public void AddEnergy(int count)
        {
            _energy.Count += count;
        }

        public void RemoveEnergy(int count)
        {
            _energy.Count -= count;
        }

        public void Refill()
        {
            float money = PermanentSingleton<ProfileController>.Instance.Current.Currency.GetCurrency("goldCoins").Value;
            // Refill happens only when the gold coin balance is at least the refill cost and
            // energy is not full, e.g. a cost of 10 with 9 coins does nothing.
            if (money >= _refillCost)
            {
                if (!_energy.IsFull)
                {
                    _energy.Refill();
                }
            }
        }

        #endregion Public interface

        private void OnUpdateTime(GE_Common.UpdateServerTime data)
        {
            // The event serves only as a tick; restoring is measured against the local
            // DateTime.Now, not a time carried by the event.
            _energy.TryToChangeEnergy(DateTime.Now);
        }

        private void ReportChangeEnergy()
        {
            GE_BonusLocation.UpdateEnergy data = new GE_BonusLocation.UpdateEnergy();
            data.energy = _energy.Count;

            GEvents.Report(data, null);
        }
    }
}
