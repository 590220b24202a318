/*
 * Builds the full list of notification processes in a fixed order: life recharge, back-to-game,
 * then after-install with offsets 1, 2, 6 and 4. Each call creates new instances. Constructing an
 * after-install process saves its target date on first use.
 */
using System.Collections.Generic;

namespace CalveVel.Notifications {
	internal static class NotificationConfigurator {
		public static List<INotificationProcess> CreateAllNotificationProccess() {
			List<INotificationProcess> listProccesses = new List<INotificationProcess> {
				CreateLifeRechargeNotificationProcess(),
				CreateBackToGameNotificationProcess(),
				CreateTwoDayEnterNotificationProcess(),
				CreateThreeDayEnterNotificationProcess(),
				CreateSevenDayEnterNotificationProcess(),
				CreateFiveDayEnterNotificationProcess()
			};
			return listProccesses;
		}

		static INotificationProcess CreateLifeRechargeNotificationProcess() {
			return new LifeRechargeNotification();
		}

		static INotificationProcess CreateBackToGameNotificationProcess() {
			return new BackToGameNotification();
		}

		/// <summary>
		/// The factory names count days from install day 1, so offset 1 is day two, 2 is day three,
		/// 4 is day five and 6 is day seven.
		/// </summary>
		static INotificationProcess CreateTwoDayEnterNotificationProcess() {
			return new AfterInstallDaysNotification(1);
		}

		static INotificationProcess CreateThreeDayEnterNotificationProcess() {
			return new AfterInstallDaysNotification(2);
		}

		static INotificationProcess CreateFiveDayEnterNotificationProcess() {
			return new AfterInstallDaysNotification(4);
		}

		static INotificationProcess CreateSevenDayEnterNotificationProcess() {
			return new AfterInstallDaysNotification(6);
		}
	}
}
