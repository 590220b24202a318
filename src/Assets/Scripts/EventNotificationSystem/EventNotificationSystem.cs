/*
 * Exposes one EventNotification through Global, created when the static class is first
 * initialized.
 */
namespace Assets.Scripts.EventNotificationSystem
{
    public static class EventNotificationSystem
    {

        private static readonly IEventNotification _global = new EventNotification();

        public static IEventNotification Global
        {
            get {return _global;}
        }
    }
}
