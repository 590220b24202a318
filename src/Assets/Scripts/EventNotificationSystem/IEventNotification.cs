namespace Assets.Scripts.EventNotificationSystem
{
    /// <summary>
    /// The hub as most code sees it: post, and subscribe handler objects.
    /// </summary>
    public interface IEventNotification : IEventNotificationSafe
    {
    }
}
