/*
 * Provides a static facade over a single EventsManager<GlobalEvent> owned by the GEvents
 * singleton. If the instance is missing, AddListener logs an error, while RemoveListener and
 * Report silently do nothing.
 */
using BubbleBirds5.Events;
using CalveVel.Helpers.Singleton;
using UnityEngine;

namespace BubbleBirds5.GlobalEvents
{
    public class GlobalEvent : EventBase
    { }
    
    public sealed class GEvents : PermanentSingleton<GEvents>
    {
        private EventsManager<GlobalEvent> _eventContainer = new EventsManager<GlobalEvent>();

        public static void AddListener<T>(EventsManager<GlobalEvent>.EventDelegate<T> del) where T : GlobalEvent
        {
            if (PermanentSingleton<GEvents>.Instance != null)
            {
                PermanentSingleton<GEvents>.Instance._eventContainer.AddListener(del);
            }
            else
            {
                Debug.LogError("Do not instance GEvents");
            }
        }

        public static void RemoveListener<T>(EventsManager<GlobalEvent>.EventDelegate<T> del) where T : GlobalEvent
        {
            if (PermanentSingleton<GEvents>.Instance != null)
            {
                PermanentSingleton<GEvents>.Instance._eventContainer.RemoveListener(del);
            }
        }

        /// <summary>
        /// The sender is optional and is stored on the event before it is dispatched.
        /// </summary>
        public static void Report(GlobalEvent e, object sender = null)
        {
            if (PermanentSingleton<GEvents>.Instance != null)
            {
                PermanentSingleton<GEvents>.Instance._eventContainer.Report(sender, e);
            }
        }
    }
}
