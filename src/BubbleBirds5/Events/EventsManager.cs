/*
 * A publish/subscribe registry keyed by event type. Each listener is wrapped in an internal
 * delegate that casts the base event to the listener's own type. The wrapper skips the call when
 * the listener's Target is null or compares equal to null. Three dictionaries are kept in step:
 * one maps each event type to its combined multicast wrapper, one maps each original delegate to
 * its wrapper so it can be removed later, and one maps each type to its original delegates so bulk
 * removal can clear the lookup. Report dispatches on the event's exact runtime type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace BubbleBirds5.Events
{
    public class EventBase
    {
        public object sender;
    }

    public class EventsManager<TEvents> where TEvents : EventBase
    {
        private delegate void EventDelegate(TEvents e);
        public delegate void EventDelegate<T>(T e) where T : TEvents;

        private Dictionary<Type, EventDelegate> delegates = new Dictionary<Type, EventDelegate>();
        private Dictionary<Delegate, EventDelegate> delegateLookup = new Dictionary<Delegate, EventDelegate>();
        private Dictionary<Type, List<Delegate>> connectDelegate = new Dictionary<Type, List<Delegate>>();

        public void AddListener<T>(EventDelegate<T> del) where T : TEvents
        {
            // Delegates with the same method and target compare equal, so registering the same
            // handler twice is ignored rather than invoking it twice.
            if (delegateLookup.ContainsKey(del))
            {
                return;
            }

            EventDelegate internalDelegate = (e) =>
            {
                // UnityEngine.Object overrides Equals so that a destroyed object equals null. A
                // listener on a destroyed component is therefore skipped instead of being run. A
                // null Target also skips listeners bound to static methods.
                if(del != null && del.Target != null && !del.Target.Equals(null))
                {
                    del((T)e);
                }
            };
            delegateLookup[del] = internalDelegate;

            EventDelegate tempDel;
            if (delegates.TryGetValue(typeof(T), out tempDel))
            {
                // Delegates are immutable, so the combined delegate must be written back into the
                // dictionary.
                delegates[typeof(T)] = tempDel += internalDelegate;
            }
            else
            {
                delegates[typeof(T)] = internalDelegate;
            }

            if (!connectDelegate.ContainsKey(typeof(T)))
            {
                connectDelegate[typeof(T)] = new List<Delegate>();
            }
            connectDelegate[typeof(T)].Add(del);
        }

        public void RemoveListener<T>(EventDelegate<T> del) where T : TEvents
        {
            EventDelegate internalDelegate;
            if (delegateLookup.TryGetValue(del, out internalDelegate))
            {
                EventDelegate tempDel;
                if (delegates.TryGetValue(typeof(T), out tempDel))
                {
                    // Removal returns a new delegate. That delegate is null once the last wrapper
                    // for the type is gone, and then both per-type entries are dropped.
                    tempDel -= internalDelegate;
                    if (tempDel == null)
                    {
                        delegates.Remove(typeof(T));
                        connectDelegate.Remove(typeof(T));
                    }
                    else
                    {
                        delegates[typeof(T)] = tempDel;
                        connectDelegate[typeof(T)].Remove(del);
                    }
                }
                delegateLookup.Remove(del);
            }
        }

        public void Report(object sender, TEvents e)
        {
            EventDelegate del;
            // Lookup uses e.GetType(), so a listener registered for a base event type is not
            // called for a derived event.
            if (delegates.TryGetValue(e.GetType(), out del))
            {
                // The sender is written onto the event object itself, so every handler in this
                // dispatch sees the same sender.
                e.sender = sender;
                // An exception in one listener stops the rest of the multicast chain. It is logged
                // rather than passed to the caller of Report.
                try
                {
                    del.Invoke(e);
                }
                catch (System.Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
        }

        public void RemoveEventAllByType(Type[] eventTypes)
        {
            foreach (var curEvent in eventTypes)
            {
                RemoveEventType(curEvent);
            }
        }

        /// <summary>
        /// Dropping the type's entry in delegateLookup as well lets the same handlers be added
        /// again later, instead of being rejected as duplicates.
        /// </summary>
        private void RemoveEventType(Type curEvent)
        {
            delegates.Remove(curEvent);
            if (connectDelegate.ContainsKey(curEvent))
            {
                foreach (var eventDel in connectDelegate[curEvent])
                {
                    delegateLookup.Remove(eventDel);
                }
                connectDelegate.Remove(curEvent);
            }
        }
    }
}
