using Assets.Scripts.EventNotificationSystem;

namespace TutorialSystem.EventMessage
{
    /// <summary>
    /// Asks the running tutorial to close its current step as if the screen were tapped.
    /// </summary>
    public class CloseTutorial : EventMessageBase
    {
    }
}
