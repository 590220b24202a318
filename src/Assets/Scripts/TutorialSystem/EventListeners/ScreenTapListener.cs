using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.TutorialSystem.Base;
using Assets.Scripts.TutorialSystem.EventMessage;

namespace Assets.Scripts.TutorialSystem.EventListeners
{
    /// <summary>
    /// Ends a step when the player taps the tutorial screen (or a close is replayed as a tap).
    /// </summary>
    public class ScreenTapListener : BaseEventListener, IHandleEventMessage<TutorialScreenTapMessage>
    {
        #region Overrides of BaseEventListener

        public override void Subscribe()
        {
            EventNotificationSystem.EventNotificationSystem.Global.Subscribe<TutorialScreenTapMessage>(this);
        }

        public override void Unsubscribe()
        {
            EventNotificationSystem.EventNotificationSystem.Global.Unsubscribe<TutorialScreenTapMessage>(this);
        }

        #endregion

        public void Handle(object sender, TutorialScreenTapMessage eventMessage)
        {
            RaiseEvent();
        }
    }
}
