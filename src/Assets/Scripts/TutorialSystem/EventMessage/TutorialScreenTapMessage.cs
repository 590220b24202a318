using Assets.Scripts.EventNotificationSystem;

namespace Assets.Scripts.TutorialSystem.EventMessage
{
    /// <summary>
    /// Posted as if the player tapped the tutorial screen.
    /// </summary>
    public class TutorialScreenTapMessage : EventMessageBase
    {
    }
}
