using Assets.Scripts.EventNotificationSystem;

namespace Assets.Scripts.TutorialSystem.EventMessage
{
    /// <summary>
    /// Lets a resumed tutorial whose ID is TutorialName go on past its trigger wait.
    /// </summary>
    public class ContinueTutorialMessage : EventMessageBase
    {
        public string TutorialName;

        public ContinueTutorialMessage(string tutorialName)
        {
            TutorialName = tutorialName;
        }
    }
}
