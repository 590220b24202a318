namespace BubbleBirds5.GlobalEvents
{
	/// <summary>
	/// The GE_Common events the game's code names but GE_Common.cs lacks: LoadingHideComplete,
	/// NotificationType and the notification's type and custom data.
	/// </summary>
	public partial class GE_Common
	{
		public enum NotificationType
		{
			Quest
		}

		/// <summary>
		/// The loading screen has been hidden.
		/// </summary>
		public sealed class LoadingHideComplete : GlobalEvent
		{
		}

		public sealed partial class Notification
		{
			public NotificationType notificationType;
			/// <summary>
			/// The data the notification's view reads, such as the quest progress it shows.
			/// </summary>
			public object customData;
		}
	}
}
