// Stand-in for UTNotifications' Settings: the push services switched on, as set in the editor (Firebase on, Amazon off).
namespace UTNotifications
{
    public class Settings
    {
        private static Settings _instance;

        public static Settings Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new Settings();
                return _instance;
            }
        }

        public bool PushNotificationsEnabledFirebase = true;

        public bool PushNotificationsEnabledAmazon;
    }
}
