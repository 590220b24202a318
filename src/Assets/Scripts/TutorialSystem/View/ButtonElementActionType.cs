/*
 * Button actions for tutorial elements: Close or NextAction.
 */
namespace Assets.Scripts.TutorialSystem.View
{
    public enum ButtonElementActionType
    {
        Close = 0,
        NextAction = 1
    }
}
