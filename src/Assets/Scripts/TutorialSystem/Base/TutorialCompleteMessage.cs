using Assets.Scripts.EventNotificationSystem;

namespace Assets.Scripts.TutorialSystem.Base
{
    /// <summary>
    /// Posted by TutorialManager when a tutorial has run its last step.
    /// </summary>
    public class TutorialCompleteMessage : EventMessageBase
    {
        public string TutorialName;

        public TutorialCompleteMessage(string tutorialName)
        {
            TutorialName = tutorialName;
        }
    }
}
