/*
 * Delivers typed messages from a sender to two kinds of subscribers. Handler objects are held
 * through weak references, and delegate callbacks are held strongly in a static event. Storage
 * lives in static generic nested classes, so each message type T has its own subscriber set,
 * shared by the whole app domain rather than by the instance. Post<T> sends to the weak handlers
 * first and then to the delegates. Subscribe and Unsubscribe log only while _enableLog is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.EventNotificationSystem
{
    public class EventNotification : IAdvancedEventNotification
    {
        /// <summary>
        /// Only one instance or context type of this class
        /// </summary>
        private static bool _isCreated = false;

        private bool _enableLog;

        public EventNotification()
        {
            // The flag is static and nothing in the class resets it, so after the first
            // construction every later construction throws InvalidOperationException.
            if (_isCreated)
            {
                throw new InvalidOperationException("Cann't create second instance of the EventNotification");
            }
            _isCreated = true;
        }

        #region Interface impl

        /// <inheritdoc />
        public void Post<T>(object sender, T eventMessage)
        {
            // Weak handlers always run before delegates. A handler's exception is caught and
            // logged inside SafeEventNotification, but a delegate's exception propagates to the
            // caller of Post.
            SafeEventNotification<T>.Post(sender, eventMessage);
            UnsafeEventNotification<T>.Post(sender, eventMessage);
        }

        /// <inheritdoc />
        public void Subscribe<T>(IHandleEventMessage<T> subscriber)
        {
            if (_enableLog)
                Debug.LogFormat("<color=green> subscribe {0} to {1}</color>", subscriber.GetType().Name, typeof(T).Name);
            SafeEventNotification<T>.Subscribe(subscriber);
        }

        /// <inheritdoc />
        public void Unsubscribe<T>(IHandleEventMessage<T> subscriber)
        {
            if (_enableLog)
                Debug.LogFormat("<color=red> unsubscribe {0} from {1}</color>", subscriber.GetType().Name, typeof(T).Name);
            SafeEventNotification<T>.Unsubscribe(subscriber);
        }

        /// <inheritdoc />
        public void Subscribe<T>(Action<object, T> callback)
        {
            if (_enableLog)
                Debug.LogFormat("<color=green> subscribe unsafe {0}</color>", typeof(T).Name);
            // The static event holds the delegate strongly, so its target stays reachable until
            // Unsubscribe removes an equal delegate.
            UnsafeEventNotification<T>.Event += callback;
        }

        /// <inheritdoc />
        public void Unsubscribe<T>(Action<object, T> callback)
        {
            if (_enableLog)
                Debug.LogFormat("<color=red> unsubscribe unsafe {0}</color>", typeof(T).Name);
            UnsafeEventNotification<T>.Event -= callback;
        }

        #endregion

        #region UnsafeEvent implementation

        /// <summary>
        /// One static event per message type T, shared by every caller.
        /// </summary>
        private static class UnsafeEventNotification<T>
        {
            public static event Action<object, T> Event;

            /// <summary>
            /// Invoke event
            /// </summary>
            public static void Post(object sender, T parameter)
            {
                // Copying the event to a local before the null check means a concurrent
                // unsubscribe between the check and the call cannot leave a null to invoke.
                var handler = Event;
                if (handler != null) 
                    handler(sender, parameter);
            }
        }

        #endregion

        #region SafeEvent implementation

        /// <summary>
        /// One weak-reference list per message type T. Subscribers are not kept alive by being
        /// subscribed, so the caller must hold its own reference.
        /// </summary>
        private static class SafeEventNotification<T>
        {
            /// <summary>
            /// List of references to the handlers.
            /// </summary>
            private static readonly List<WeakReference> _handlers = new List<WeakReference>();

            /// <summary>
            /// Subscribe method for SafeEvent scheme
            /// </summary>
            public static void Subscribe(IHandleEventMessage<T> handler)
            {
                lock (_handlers)
                {
                    // Duplicates are not checked, so subscribing the same handler twice adds two
                    // entries and it is called twice per Post.
                    _handlers.Add(new WeakReference(handler));
                }
            }

            /// <summary>
            /// Unsubscribe method for SafeEvent scheme
            /// </summary>
            public static void Unsubscribe(IHandleEventMessage<T> handler)
            {
                lock (_handlers)
                {
                    // Matches by reference identity, so every entry for this handler is removed,
                    // including duplicates.
                    _handlers.RemoveAll(wr => ReferenceEquals(wr.Target, handler));
                }
            }

            /// <summary>
            /// Invoke event
            /// </summary>
            public static void Post(object sender, T parameter)
            {
                WeakReference[] handlers;
                lock (_handlers)
                {
                    if (_handlers.Count == 0)
                    {
                        return;
                    }
                    // A snapshot taken under the lock lets handlers run outside it. Handlers can
                    // then subscribe or unsubscribe during Post without changing the list being
                    // iterated.
                    handlers = _handlers.ToArray();
                }

                foreach (var reference in handlers)
                {
                    if (reference.IsAlive)
                    {
                        try
                        {
                            ((IHandleEventMessage<T>) reference.Target).Handle(sender, parameter);
                        }
                        catch (Exception e)
                        {
                            // Each handler's exception is logged and swallowed, so one failing
                            // handler does not stop delivery to the rest.
                            Debug.LogErrorFormat("[EventNotification] Post: {0}", e);
                        }
                    }
                    else lock (_handlers)
                    {
                        // Entries whose target was collected are pruned from the shared list
                        // during Post. The snapshot being iterated is unaffected.
                        _handlers.Remove(reference);
                    }
                }
            }
        }

        #endregion

        
    }
}
