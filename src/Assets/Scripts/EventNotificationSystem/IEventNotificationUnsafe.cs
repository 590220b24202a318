/*
 * Adds subscription through plain Action callbacks to posting; each callback takes the sender and
 * a message of type T.
 */
using System;

namespace Assets.Scripts.EventNotificationSystem
{
    public interface IEventNotificationUnsafe : IEventNotificationPoster
    {
        void Subscribe<T>(Action<object, T> callback);
        void Unsubscribe<T>(Action<object, T> callback);
    }
}
