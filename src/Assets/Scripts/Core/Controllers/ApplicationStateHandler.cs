/*
 * Forwards Unity's application pause and quit callbacks as messages on the global event
 * notification system. Other code can react to them without holding a reference to this persistent
 * singleton.
 */
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.EventNotificationSystem.EventMessage;
using UnityEngine;
using CalveVel.Helpers.Singleton;

namespace Assets.Scripts.Core.Controllers
{
    public class ApplicationStateHandler : PermanentSingleton<ApplicationStateHandler>
    {
        private void OnApplicationPause(bool pause)
        {
            ((IEventNotificationPoster)EventNotificationSystem.EventNotificationSystem.Global).Post(this, new ApplicationPauseMessage(pause));
        }
        
        private void OnApplicationQuit()
        {
            ((IEventNotificationPoster)EventNotificationSystem.EventNotificationSystem.Global).Post(this, new ApplicationExitMessage());
        }
    }
}
