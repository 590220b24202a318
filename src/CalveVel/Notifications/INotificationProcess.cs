/*
 * Lists notification ids and declares a notification process with two calls: PrepareDataForNotify
 * and CreateNotification.
 */
namespace CalveVel.Notifications {
	public enum NotificationsTypeID {
		LifeRecharged,
		PayGate,
		BackToGameTwo,
		BackToGameFour,
		BackToGameSeven,
		AfterInstallTwo,
		AfterInstallThree,
		AfterInstallFive,
		AfterInstallSeven,
		OnUpdate
	}
	public interface INotificationProcess {
		void PrepareDataForNotify();
		void CreateNotification();
	}
}
