/*
 * Kinds of tutorial view element, numbered explicitly from 0 to 9. Command calls pair each kind
 * with a string element ID.
 */
namespace Assets.Scripts.TutorialSystem.View
{
    public enum ElementType
    {
        DogAssistant = 0,
        SimpleBubbleLeft = 1,
        GreenArrow = 2,
        RectangleHighlight = 3,
        TapToContinueButton = 4,
        FullscreenTriggerWindow = 5,
        SimpleBubbleRight = 6,
        TextElement = 7,
        QuestWindowTasksArea = 8,
        EventChestButton = 9
    }
}
