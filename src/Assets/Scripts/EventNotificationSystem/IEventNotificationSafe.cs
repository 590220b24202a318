/*
 * Adds subscription through typed handler objects to posting; each handler receives the sender and
 * a message of type T.
 */
namespace Assets.Scripts.EventNotificationSystem
{
    public interface IEventNotificationSafe : IEventNotificationPoster
    {
        void Subscribe<T>(IHandleEventMessage<T> subscriber);

        void Unsubscribe<T>(IHandleEventMessage<T> subscriber);
    }
}
