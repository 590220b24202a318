/*
 * Schedules three return-to-game notifications with the same localized title and text. They fire
 * 1, 3 and 6 days after the moment of scheduling, under IDs 2, 3 and 4. PrepareDataForNotify must
 * run first, because until then the delays are zero and the strings are empty.
 */
using System;
using I2.Loc;
using UTNotifications;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;

namespace CalveVel.Notifications {
	internal class BackToGameNotification : INotificationProcess {
		private const string NOTIFICATION_TITLE_KEY = "DeviceNotification/OurHeroesNeedHelp_title";
		private const string NOTIFICATION_DESCRIPTION_KEY = "DeviceNotification/OurHeroesNeedHelp_desc";
		private const int FROM_TWO_DAYS = 1;
		private const int FROM_FOUR_DAYS = 3;
		private const int FROM_SEVEN_DAYS = 6;
		private int _backFromDaysTwo;
		private int _backFromDaysFour;
		private int _backFromDaysSeven;

		private Manager _notificationsManager = Manager.Instance;
		private string _title = string.Empty;
		private string _description = string.Empty;

		public BackToGameNotification() {

		}

		public void CreateNotification() {
			_notificationsManager.ScheduleNotification(_backFromDaysTwo, _title, _description, 2, null, null, -1, null);
			_notificationsManager.ScheduleNotification(_backFromDaysFour, _title, _description, 3, null, null, -1, null);
			_notificationsManager.ScheduleNotification(_backFromDaysSeven, _title, _description, 4, null, null, -1, null);
		}

		public void PrepareDataForNotify() {
			_title = ScriptLocalization.Get(NOTIFICATION_TITLE_KEY);
			_description = ScriptLocalization.Get(NOTIFICATION_DESCRIPTION_KEY);
			// Days become seconds: 1 gives 86400, 3 gives 259200 and 6 gives 518400.
			_backFromDaysTwo = (int)(TimeSpan.FromDays(FROM_TWO_DAYS).TotalSeconds);
			_backFromDaysFour = (int)(TimeSpan.FromDays(FROM_FOUR_DAYS).TotalSeconds);
			_backFromDaysSeven = (int)(TimeSpan.FromDays(FROM_SEVEN_DAYS).TotalSeconds);
		}
	}
}
