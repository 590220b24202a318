/*
 * Schedules a notification for when all lives are refilled. PrepareDataForNotify computes the
 * delay from EnergyController and sets a flag. CreateNotification schedules under ID 0 only if the
 * flag is set, and CancelNotification removes ID 0.
 */
using System;
using BubbleBirds5.Energy.Logic;
using I2.Loc;
using UTNotifications;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;

namespace CalveVel.Notifications {
	internal class LifeRechargeNotification : INotificationProcess {
		private const string NOTIFICATION_TITLE_KEY = "DeviceNotification/LivesFully_title";
		private const string NOTIFICATION_DESCRIPTION_KEY = "DeviceNotification/LivesFully_desc";
		private int _timeToRechargeAllLives;
		private bool _needToNotify;

		private Manager _notificationsManager = Manager.Instance;
		private string _title = string.Empty;
		private string _description = string.Empty;

		public LifeRechargeNotification() {

		}

		public void CreateNotification() {
			if (_needToNotify) {
				_notificationsManager.ScheduleNotification(_timeToRechargeAllLives, _title, _description, 0, null, null, -1, null);
			}
		}

		public void PrepareDataForNotify() {
			// Reset first, so full energy or a failure while reading energy leaves nothing to
			// schedule.
			_needToNotify = false;
			_title = ScriptLocalization.Get(NOTIFICATION_TITLE_KEY);
			_description = ScriptLocalization.Get(NOTIFICATION_DESCRIPTION_KEY);
			try {
				int energyNow = PermanentSingleton<EnergyController>.Instance.Energy;
				// The cap of 5 is fixed here. At or above it, no notification is prepared.
				int maxEnergy = 5;
				if (energyNow >= maxEnergy) {
					return;
				}
				int lifeNotRecharged = maxEnergy - energyNow;
				// Example: energy 2 with a 1800 s refill and 600 s left on the current one gives
				// 2*1800+600 = 4200 s: the running refill brings the first missing life.
				int timeForRechargeAllLives = (lifeNotRecharged - 1) * (int)PermanentSingleton<EnergyController>.Instance.RefillEnergySpan.TotalSeconds;
				timeForRechargeAllLives += (int)PermanentSingleton<EnergyController>.Instance.RemainingTimeAddEnergy.TotalSeconds;
				_needToNotify = true;
				_timeToRechargeAllLives = timeForRechargeAllLives;
			}
			catch (Exception) {
				_needToNotify = false;
			}
		}

		public void CancelNotification() {
			_notificationsManager.CancelNotification(0);
		}
	}
}
