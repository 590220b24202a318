/*
 * Schedules one local notification a fixed number of days after the first run, at 02:00. The
 * target date is computed once and saved in ObscuredPrefs under a key for each day offset, so
 * later runs reuse the same moment. PrepareDataForNotify must run before CreateNotification. It
 * loads the localized text, picks the ID, and sets the flag that allows scheduling only while the
 * target date is still in the future.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using I2.Loc;
using UTNotifications;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;

namespace CalveVel.Notifications {
	internal class AfterInstallDaysNotification : INotificationProcess {
		private const string AFTER_INSTALL_TITLE_KEY = "DeviceNotification/Notification_PlayNow";
		private const string AFTER_INSTALL_DESCRIPTION_KEY = "DeviceNotification/Notification_FluffyLevels";
		private const string DAILY_BONUS_DESCRIPTION_KEY = "DeviceNotification/Notification_DailyReward";
		private const string NOTIFIED_DAY_KEY_FORMAT = "NotifiedDayKey_{0}";
		private const int LAUNCH_HOUR = 2;
		/// <summary>
		/// These are day offsets from the first run. The names count the day of use, so offset 1 is
		/// the second day.
		/// </summary>
		private const int DAY_TO_NOTIFIED_TWO = 1;
		private const int DAY_TO_NOTIFIED_FIVE = 4;
		private const int DAY_TO_NOTIFIED_THREE = 2;
		private const int DAY_TO_NOTIFIED_SEVEN = 6;
		private DateTime _firstLaunchDate;
		private DateTime _notifiedDate;
		private int _days;
		private int _notifiedDateInSeconds;
		private bool _needToNotify;

		private Manager _notificationsManager = Manager.Instance;
		private string _title = string.Empty;
		private string _description = string.Empty;
		/// <summary>
		/// The default 5 is overwritten in PrepareDataForNotify.
		/// </summary>
		private int _notificationID = 5;

		public AfterInstallDaysNotification(int days) {
			_days = days;
			string key = string.Format(NOTIFIED_DAY_KEY_FORMAT, _days);
			if (!ObscuredPrefs.HasKey(key)) {
				_firstLaunchDate = DateTime.Now;
				// Only hours and minutes are removed; seconds stay. Example: a first run at
				// 14:37:52 becomes 00:00:52, then 02:00:52 after LAUNCH_HOUR is added. With _days
				// 4, the target is four days later at 02:00:52.
				_firstLaunchDate = _firstLaunchDate - TimeSpan.FromHours(_firstLaunchDate.Hour) - TimeSpan.FromMinutes(_firstLaunchDate.Minute);
				_firstLaunchDate += TimeSpan.FromHours(LAUNCH_HOUR);
				_notifiedDate = _firstLaunchDate.AddDays(_days);
				// Stored as ticks, so the else branch rebuilds the exact same DateTime on later
				// runs.
				ObscuredPrefs.SetLong(key, _notifiedDate.Ticks);
			}
			else {
				long _notifiedDateInTicks = ObscuredPrefs.GetLong(key);
				_notifiedDate = new DateTime(_notifiedDateInTicks);
			}
			// The delay is measured here and again when scheduling, and is negative once the date has passed;
			// PrepareDataForNotify stops scheduling in that case.
			_notifiedDateInSeconds = (int)(_notifiedDate - DateTime.Now).TotalSeconds;
		}

		public void CreateNotification() {
			if (!_needToNotify)
				return;
			_notifiedDateInSeconds = (int)(_notifiedDate - DateTime.Now).TotalSeconds;
			_notificationsManager.ScheduleNotification(_notifiedDateInSeconds, _title, _description, _notificationID, null, null, -1, null);
		}

		public void PrepareDataForNotify() {
			_title = ScriptLocalization.Get(AFTER_INSTALL_TITLE_KEY);
			string descriptionKey = GetDescriptionKey();
			_description = ScriptLocalization.Get(descriptionKey);
			_notificationID = GetNotificationsID();
			_needToNotify = DateTime.Now < _notifiedDate;
		}

		/// <summary>
		/// Offset 4 maps to 6, offset 2 to 7, offset 6 to 8, and anything else, including offset 1,
		/// to 5. Each offset therefore keeps a stable ID of its own.
		/// </summary>
		private int GetNotificationsID() {
			switch (_days) {
				case DAY_TO_NOTIFIED_FIVE:
					return 6;
				case DAY_TO_NOTIFIED_SEVEN:
					return 8;
				case DAY_TO_NOTIFIED_THREE:
					return 7;
				default:
					return 5;
			}
		}

		/// <summary>
		/// Only offset 6 gets the install-levels text. Every other offset gets the daily-reward
		/// text.
		/// </summary>
		private string GetDescriptionKey() {
			switch (_days) {
				case DAY_TO_NOTIFIED_SEVEN:
					return AFTER_INSTALL_DESCRIPTION_KEY;
				default:
					return DAILY_BONUS_DESCRIPTION_KEY;
			}
		}
	}
}
