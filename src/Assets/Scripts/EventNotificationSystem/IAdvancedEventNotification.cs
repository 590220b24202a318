namespace Assets.Scripts.EventNotificationSystem
{
    /// <summary>
    /// The hub with callback subscriptions as well as handler objects.
    /// </summary>
    public interface IAdvancedEventNotification : IEventNotification, IEventNotificationUnsafe
    {
    }
}
