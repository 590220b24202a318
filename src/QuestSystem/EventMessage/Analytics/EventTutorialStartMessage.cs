/*
 * Analytics message carrying the index of the tutorial that started; the value cannot be changed
 * after construction.
 */
namespace QuestSystem.EventMessage.Analytics
{
    public class EventTutorialStartMessage
    {
        public int TutorialIndex { get; private set; }

        public EventTutorialStartMessage(int tutorialIndex)
        {
            TutorialIndex = tutorialIndex;
        }
    }
}
