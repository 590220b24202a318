using Assets.Scripts.EventNotificationSystem;

namespace Assets.Scripts.TutorialSystem.EventMessage
{
    /// <summary>
    /// Asks TutorialManager to queue the named tutorial.
    /// </summary>
    public class StartTutorialMessage : EventMessageBase
    {
        public string TutorialName;

        public StartTutorialMessage(string tutorialName)
        {
            TutorialName = tutorialName;
        }
    }
}
