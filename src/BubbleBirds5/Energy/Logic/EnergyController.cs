/*
 * Keeps a lives count in the current profile, adds one life for each full refill period of server
 * time up to a maximum, and reports every change through a global UpdateEnergy event. Initialize
 * must run once with the maximum and the period. It caches the unlimited-lives temporary item,
 * subscribes to three global events, refills against the current server time, computes the
 * countdown and reports. Each server-time event then repeats the refill and the countdown. While
 * the unlimited-lives permanent is active, Energy reads as the maximum and writes to it are
 * dropped, so the stored profile count is left alone; Dispose removes the listeners.
 */
using System;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Permanents;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Logger;
using BubbleBirds5.Model.Permanents;
using BubbleBirds5.TemporaryItems.Logic;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.Time;
using Melteria.Logger;
using Melteria.Logger.Logic.LogProvider;
using UnityEngine;

namespace BubbleBirds5.Energy.Logic
{
    /// <summary>
    /// Класс системы энергии
    /// </summary>
    public class EnergyController : PermanentSingleton<EnergyController>
    {
        /// <summary>
        /// Reports a flat 100 while unlimited lives are active, not the maximum that Energy would
        /// give.
        /// </summary>
        public int AnalyticsEnergy
        {
            get
            {
                if (IsUnlimLives)
                {
                    return 100;
                }
                return Energy;
            }
        }

        public bool IsUnlimLives
        {
            get
            {
                return PermanentSingleton<PermanentController>.Instance.IsActive(PermanentType.UnlimLives);
            }
        }

        public bool IsTemporaryUnlimLives
        {
            get
            {
                return _temporaryUnlimLives.IsActive;
            }
        }

        /// <summary>
        /// Reads the maximum while unlimited lives are active; a write in that state is dropped, so
        /// spending a life then leaves the stored count unchanged.
        /// </summary>
        public int Energy
        {
            get
            {
                if (IsUnlimLives)
                {
                    return _maximumEnergy;
                }

                return ProfileEnergy;
            }
            set
            {
                if (!IsUnlimLives)
                {
                    ProfileEnergy = value;
                }
            }
        }

        public TimeSpan RemainingTimeTemporaryUnlimLives
        {
            get
            {
                if (IsTemporaryUnlimLives)
                {
                    return _temporaryUnlimLives.RemainTime;
                }
                return TimeSpan.Zero;
            }
        }

        public TimeSpan RemainingTimeAddEnergy
        {
            get
            {
                return _remainingTimeAddEnergy;
            }
            private set
            {
                _remainingTimeAddEnergy = value;
            }
        }

        public TimeSpan RefillEnergySpan
        {
            get
            {
                return _refillEnergySpan;
            }
        }

        public int MaxEnergy
        {
            get
            {
                return _maximumEnergy;
            }
        }

        /// <summary>
        /// The setter writes to the profile only when the value differs, so assigning the current
        /// value raises no event; while unlimited lives are active it writes but does not report,
        /// because Energy would still read as the maximum.
        /// </summary>
        public int ProfileEnergy
        {
            get
            {
                return PermanentSingleton<ProfileController>.Instance.Current.Energy.Value;
            }
            set
            {
                var newValue = value;
                var isUpdateValueProfile = newValue != ProfileEnergy;
                if (isUpdateValueProfile)
                {
                    PermanentSingleton<ProfileController>.Instance.Current.Energy.Value = newValue;
                    if (!IsUnlimLives)
                    {
                        ReportChangeEnergy();
                    }
                }
            }
        }

        private DateTime ProfileLastEnergyTime
        {
            get
            {
                return PermanentSingleton<ProfileController>.Instance.Current.Energy.LastEnergyTime;
            }
            set
            {
                PermanentSingleton<ProfileController>.Instance.Current.Energy.LastEnergyTime = value;
            }
        }

        /// <summary>
        /// Holds the unlimited-lives id that is compared with temporary item ids; it stays empty
        /// until Initialize runs.
        /// </summary>
        private string keyUnlimPermanent = string.Empty;
        private ITemporaryItem _temporaryUnlimLives = null;


        /// <summary>
        /// Defaults of 5 and TimeSpan.MaxValue apply only until Initialize replaces them.
        /// </summary>
        int _maximumEnergy = 5;
        TimeSpan _refillEnergySpan = TimeSpan.MaxValue;
        private TimeSpan _remainingTimeAddEnergy = TimeSpan.Zero;
        private CustomLogProvider _logger;

        /// <summary>
        /// CheckAddEnergy logs through _logger, so this must run before any refill is checked.
        /// </summary>
        public override void Init()
        {
            _logger = PermanentSingleton<LoggerController>.Instance.Logger;
            base.Init();
        }

        /// <summary>
        /// The refill runs before the countdown so that the countdown measures from the
        /// LastEnergyTime the refill has already moved forward; onComplete is called synchronously
        /// at the end and may be null.
        /// </summary>
        public void Initialize(int maximumEnergy, TimeSpan refillEnergySpan, Action onComplete)
        {
            keyUnlimPermanent = PermanentType.UnlimLives.ToString();
            _temporaryUnlimLives = PermanentSingleton<PermanentController>.Instance.GetTemporaryItem(PermanentType.UnlimLives);
            
            _refillEnergySpan = refillEnergySpan;
            _maximumEnergy = maximumEnergy;

            SubscribeOnEvents();

            CheckAddEnergy(TimeManager.Instance.ServerTime);
            CheckRemainingTimeAddEnergy(TimeManager.Instance.ServerTime);
            ReportChangeEnergy();

            if (onComplete != null)
            {
                onComplete();
            }
        }

        public override void Dispose()
        {
            UnsubscribeFromEvents();

            base.Dispose();
        }

        private void SubscribeOnEvents()
        {
            GEvents.AddListener<GE_TemporaryItem.ChangeStateActiveItem>(OnUpdateActiveTemporaryItem);
            GEvents.AddListener<GE_Profile.ApplyItem>(OnPurchaseItem);
            GEvents.AddListener<GE_Common.UpdateServerTime>(OnUpdateTime);
        }

        private void UnsubscribeFromEvents()
        {
            GEvents.RemoveListener<GE_TemporaryItem.ChangeStateActiveItem>(OnUpdateActiveTemporaryItem);
            GEvents.RemoveListener<GE_Profile.ApplyItem>(OnPurchaseItem);
            GEvents.RemoveListener<GE_Common.UpdateServerTime>(OnUpdateTime);
        }

        private void OnUpdateActiveTemporaryItem(GE_TemporaryItem.ChangeStateActiveItem data)
        {
            // Only a state change of the unlimited-lives item is reported, because only that item
            // changes what Energy returns.
            if (keyUnlimPermanent == data.item.Id)
            {
                ReportChangeEnergy();
            }
        }

        private void OnUpdateTime(GE_Common.UpdateServerTime data)
        {
            CheckAddEnergy(data.serverDateTime);
            CheckRemainingTimeAddEnergy(data.serverDateTime);
        }

        private void OnPurchaseItem(GE_Profile.ApplyItem data)
        {
            // Permanent lives change IsUnlimLives, so the new Energy value is reported.
            if (data.item.type == TypeReward.PermanentLives)
            {
                ReportChangeEnergy();
            }
        }

        /// <summary>
        /// Works out how many whole periods have passed since the last counted time and adds that
        /// many lives, capped at the missing amount. Example: period 30 min, last time 10:00, now
        /// 11:10, 2 of 5 lives: 70/30 gives 2, the cap is 3, lives become 4, and the last time
        /// moves to 11:00, so the 10 spare minutes count toward the next life. A server time
        /// earlier than the stored time changes nothing.
        /// </summary>
        private void CheckAddEnergy(DateTime dateTime)
        {
            if (dateTime < ProfileLastEnergyTime)
            {
                return;
            }

            if (ProfileEnergy < _maximumEnergy)
            {
                TimeSpan timeSpan = dateTime - ProfileLastEnergyTime;
                // The quotient is computed in float and truncated toward zero, so a partial period
                // adds nothing.
                int numberAdd = (int)Mathf.Abs((float)timeSpan.TotalMinutes / (float)_refillEnergySpan.TotalMinutes);
                int lostMaximum = _maximumEnergy - ProfileEnergy;
                numberAdd = Math.Min(lostMaximum, numberAdd);
                if (numberAdd + ProfileEnergy > _maximumEnergy)
                {
                    numberAdd = _maximumEnergy - numberAdd;
                }
                if (numberAdd > 0)
                {
                    _logger.LogFormat(this, "CheckAddEnergy addEnergy: {0}", numberAdd);
                    
                    ProfileEnergy += numberAdd;
                    // Once full, the last time jumps to now and leftover progress is thrown away.
                    if (ProfileEnergy >= _maximumEnergy)
                    {
                        ProfileLastEnergyTime = dateTime;
                    }
                    else
                    {
                        ProfileLastEnergyTime = ProfileLastEnergyTime.AddSeconds(numberAdd * _refillEnergySpan.TotalSeconds);
                    }
                }
            }
            else
            {
                // While full the clock keeps restarting, so the first life spent waits a whole period.
                ProfileLastEnergyTime = dateTime;
            }
        }

        /// <summary>
        /// The countdown is the period minus the time elapsed since the last counted time. After
        /// CheckAddEnergy that elapsed time is under one period, so with a 30 min period and a last
        /// time of 11:00 at 11:10 it gives 20 min. It is zero when full or when the server time is
        /// behind the stored time.
        /// </summary>
        private void CheckRemainingTimeAddEnergy(DateTime dateTime)
        {
            if (dateTime < ProfileLastEnergyTime)
            {
                RemainingTimeAddEnergy = TimeSpan.Zero;
                return;
            }
            if (ProfileEnergy < _maximumEnergy)
            {
                TimeSpan timeSpan = dateTime - ProfileLastEnergyTime;
                RemainingTimeAddEnergy = _refillEnergySpan - timeSpan;
            }
            else
            {
                RemainingTimeAddEnergy = TimeSpan.Zero;
            }
        }

        private void ReportChangeEnergy()
        {
            var eventResult = new GE_Profile.UpdateEnergy();
            // Sends Energy, which is the maximum while unlimited lives are active, not the raw
            // profile count.
            eventResult.energy = Energy;
            GEvents.Report(eventResult);
        }
    }
}
