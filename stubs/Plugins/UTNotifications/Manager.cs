// Stand-in for UTNotifications' Manager: keeps the scheduled local notifications in a list that can be read and logs them; shows nothing. A push registration id, made from the device id and so the same each launch, is reported once Initialize runs with push on.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications
{
    public class Manager
    {
        public delegate void OnInitializedHandler();

        public delegate void OnSendRegistrationIdHandler(string providerName, string registrationId);

        public delegate void OnNotificationsReceivedHandler(IList<ReceivedNotification> receivedNotifications);

        private static Manager _instance;

        public static Manager Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new Manager();
                return _instance;
            }
        }

        public event OnInitializedHandler OnInitialized;

        public event OnSendRegistrationIdHandler OnSendRegistrationId;

        public event OnNotificationsReceivedHandler OnNotificationsReceived;

        public bool Initialized { get; private set; }

        public readonly List<ScheduledNotification> ScheduledNotifications = new List<ScheduledNotification>();

        /// <summary>
        /// With push on in Settings, the registration id is reported once, as the Firebase provider.
        /// </summary>
        public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
        {
            Debug.LogFormat("[UTNotifications stand-in] Initialize({0}, {1}, {2})", willHandleReceivedNotifications, startId, incrementalId);
            var firstTime = !Initialized;
            Initialized = true;
            if (firstTime && OnInitialized != null)
                OnInitialized();

            if (firstTime && Settings.Instance.PushNotificationsEnabledFirebase && OnSendRegistrationId != null)
                OnSendRegistrationId("FCM", "fcm-" + SystemInfo.deviceUniqueIdentifier);
            return true;
        }

        /// <summary>
        /// A notification scheduled again under the same id replaces the earlier one.
        /// </summary>
        public void ScheduleNotification(int triggerInSeconds, string title, string text, int id,
            IDictionary<string, string> userData = null, string notificationProfile = null, int badgeNumber = -1,
            ICollection buttons = null)
        {
            Debug.LogFormat("[UTNotifications stand-in] ScheduleNotification({0}, in {1} s: {2})", id, triggerInSeconds, title);
            ScheduledNotifications.RemoveAll(notification => notification.Id == id);
            ScheduledNotifications.Add(new ScheduledNotification(id, triggerInSeconds, title, text, userData));
        }

        public void CancelNotification(int id)
        {
            Debug.LogFormat("[UTNotifications stand-in] CancelNotification({0})", id);
            ScheduledNotifications.RemoveAll(notification => notification.Id == id);
        }

        public void CancelAllNotifications()
        {
            Debug.Log("[UTNotifications stand-in] CancelAllNotifications");
            ScheduledNotifications.Clear();
        }

        /// <summary>
        /// Test hook: drops the manager, so the next use starts uninitialized with nothing scheduled.
        /// </summary>
        public static void TestReset()
        {
            _instance = null;
        }
    }

    /// <summary>
    /// One local notification as it was scheduled.
    /// </summary>
    public class ScheduledNotification
    {
        public ScheduledNotification(int id, int triggerInSeconds, string title, string text, IDictionary<string, string> userData)
        {
            Id = id;
            TriggerInSeconds = triggerInSeconds;
            Title = title;
            Text = text;
            UserData = userData;
        }

        public int Id { get; private set; }

        public int TriggerInSeconds { get; private set; }

        public string Title { get; private set; }

        public string Text { get; private set; }

        public IDictionary<string, string> UserData { get; private set; }
    }

    /// <summary>
    /// A notification the device delivered; none arrive in this stand-in.
    /// </summary>
    public class ReceivedNotification
    {
    }
}
