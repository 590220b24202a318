/*
 * Persistent singleton that connects the game to the UTNotifications plugin. Awake attaches
 * handlers for registration ids and received notifications and builds the list of notification
 * processes. Start then initializes the plugin and cancels anything pending. When the app pauses
 * or quits, every process prepares its data and schedules its notification again; on resume, all
 * scheduled notifications are cancelled. The push registration id is kept as PushTokenData tagged
 * with a platform key.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UTNotifications;
using CalveVel.Helpers.Http;
using CalveVel.Helpers.Singleton;

namespace CalveVel.Notifications
{
	public class NotificationManager : PermanentSingleton<NotificationManager>
	{
        private const string GOOGLE_PLAY_KEY = "googleplay";
        private const string IOS_KEY = "ios";
        private const string TOKEN_FORMAT = "\"{0}\":\"{1}\"";

		private string 	_pushToken = string.Empty;
		private const string PUSH_TOKEN = "push_tokens";

	    private PushTokenData _pushTokenData;

		private List<INotificationProcess> _notifications;
		/// <summary>
		/// Each received batch is appended here and kept for the life of the object.
		/// </summary>
		private List<UTNotifications.ReceivedNotification> _receivedNotifications = new List<UTNotifications.ReceivedNotification>();

		public string PushToken
		{
			get
			{
				return _pushToken;
			}
		}

	    public PushTokenData TokenData
	    {
	        get { return _pushTokenData; }
	    }

        /// <summary>
        /// Does nothing when the plugin manager is absent; the delay is in seconds from now.
        /// </summary>
        public void SetLocalNotification(int messageId, int secondFromNow, string text, string action)
        {
            if (UTNotifications.Manager.Instance != null)
            {
                    UTNotifications.Manager.Instance.ScheduleNotification(secondFromNow, text, action, messageId);
            }
        }

        public void ClearAllLocalNotification()
        {
            Manager.Instance.CancelAllNotifications();
        }

		void Awake()
		{              
			// Handlers are attached here, before Start calls Initialize on the same manager.
			Subscribe();
			_notifications = NotificationConfigurator.CreateAllNotificationProccess();

			DontDestroyOnLoad(this);
		}

		void Start()
		{
			Manager.Instance.Initialize(true, 0, false);
			Manager.Instance.CancelAllNotifications();
		}

		void Subscribe()
		{
	         Manager.Instance.OnSendRegistrationId += new Manager.OnSendRegistrationIdHandler(OnSendRegistrationIdHandler);
			 Manager.Instance.OnNotificationsReceived += new Manager.OnNotificationsReceivedHandler(OnNotificationsReceived);
		}



		void Unsubscribe()
		{
		    
		}

		protected void OnNotificationsReceived(IList<ReceivedNotification> receivedNotifications)
		{
			_receivedNotifications.AddRange(receivedNotifications);

			foreach (var rn in receivedNotifications)
			{
			}
		}

		void OnDestroy()
		{
			Unsubscribe();
		}

		void OnApplicationQuit()
		{
			SetLocalNotification();
        }

        /// <summary>
        /// Going to the background reschedules everything; coming back cancels all scheduled
        /// notifications.
        /// </summary>
        void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                SetLocalNotification();
            }
            else
            {
                UTNotifications.Manager.Instance.CancelAllNotifications();
            }
        }

		/// <summary>
		/// Cancelling first means each pause or quit starts from an empty schedule, so repeated
		/// pauses do not stack copies of the same notification.
		/// </summary>
		void SetLocalNotification()
		{
			UTNotifications.Manager.Instance.CancelAllNotifications();

			foreach (var notify in _notifications)
			{
				notify.PrepareDataForNotify();
				notify.CreateNotification();
			}
		}

	    private void OnSendRegistrationIdHandler(string providerName, string registrationId)
	    {
            var osStr = string.Empty;

            // APNS maps to ios and FCM to googleplay; any other provider leaves the key as an
            // empty string.
            if (providerName == "APNS")
            {
                osStr = IOS_KEY;
            }
            else if (providerName == "FCM")
            {
                osStr = GOOGLE_PLAY_KEY;
            }

	        _pushTokenData = PushTokenData.Create(osStr, registrationId);

            Debug.LogFormat("[NotificationManager] OnSendRegistrationIdHandler - OK, pushToken: {0}",
                _pushTokenData);
		}


		private void OnSendPushTokenToServer(HttpResult result)
		{
			Debug.LogFormat("[NotificationManager] OnSendPushTokenToServer - OK, result:{0}", result.ResponseString);
		}
	}
}
