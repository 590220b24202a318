/*
 * Bonus energy stored in the profile, capped at a maximum and restored by one unit per fixed
 * interval measured from a saved change time. Callers run TryToChangeEnergy to credit elapsed
 * intervals and GetRemainingTimeToRestore to show the countdown. Every effective change to Count
 * fires the change callback.
 */
using System;
using BubbleBirds5.Logger;
using UnityEngine;
using CalveVel.Helpers;
using CalveVel.Helpers.Singleton;
using Melteria.Logger.Logic.LogProvider;

namespace BubbleBirds5.BonusLocation.Model
{
    public sealed class BonusEnergy
    {
        private readonly int _maxValue;
        private readonly Action _onChangeValue;
        private readonly TimeSpan _timeToRestore;
        private readonly IBonusLocationProfile _data;
        private readonly CustomLogProvider _logger;

        public BonusEnergy(int maxValue, TimeSpan timeToRestore, IBonusLocationProfile data, Action onChangeValue)
        {
            _data = data;
            _maxValue = maxValue;
            _timeToRestore = timeToRestore;
            _onChangeValue = onChangeValue;
            _logger = PermanentSingleton<LoggerController>.Instance.Logger;
        }

        public int Count
        {
            get { return _data.NumberEnergy; }
            set
            {
                // Setting the current value does nothing, and the callback does not fire.
                if (Count == value)
                {
                    return;
                }
                var oldValue = Count;
                var val = value;
                // The stored value is capped at the maximum, but the checks below use the
                // requested value.
                _data.NumberEnergy = Mathf.Min(value, _maxValue);
                _logger.LogFormat(this, "Try to update Count from {0} to {1}", oldValue, val);
                // Dropping from full starts the restore clock now, and reaching exactly the
                // maximum also resets it.
                if (oldValue == _maxValue && val < _maxValue)
                {
                    ChangeTime = DateTime.Now;
                }

                if (val == _maxValue)
                {
                    ChangeTime = DateTime.Now;
                }
				
                if (_onChangeValue != null)
                {
                    _onChangeValue();
                }
            }
        }

        private DateTime ChangeTime
        {
            get { return _data.EnergyChangeTime; }
            set
            {
                _logger.LogFormat(this, "Update ChangeTime to {0}", value);
                _data.EnergyChangeTime = value;
            }
        }

        public bool IsFull
        {
            get { return Count == _maxValue; }
        }

        public void Refill()
        {
            Count = _maxValue;
        }

        public TimeSpan GetRemainingTimeToRestore(DateTime dateTime)
        {
            if (IsFull)
            {
                return TimeSpan.Zero;
            }

            var timeFromLastRestore = dateTime - ChangeTime;
           
            // Goes below zero once an interval has passed without TryToChangeEnergy crediting it.
            return _timeToRestore - timeFromLastRestore;
        }

        public void TryToChangeEnergy(DateTime dateTime)
        {
            if (IsFull)
            {
                return;
            }

            var timeFromLastRestore = dateTime - ChangeTime;
            if (timeFromLastRestore >= _timeToRestore)
            {
                // Whole intervals become energy and the remainder carries into ChangeTime. With a
                // 10 minute interval, ChangeTime 12:00 and now 12:25, 2 units are added and
                // ChangeTime becomes 12:20, so the next unit is due at 12:30.
                Count = Count + (int)(timeFromLastRestore.Ticks / _timeToRestore.Ticks);
                ChangeTime = dateTime - TimeSpan.FromTicks(timeFromLastRestore.Ticks % _timeToRestore.Ticks);
            }
        }
    }
}
