using Assets.Scripts.TutorialSystem.EventMessage;
using UnityEngine;

namespace Assets.Scripts.TutorialSystem.View
{
    /// <summary>
    /// A tutorial element the player taps: NextAction goes on to the next step, Close closes the
    /// tutorial.
    /// </summary>
    public class TutorialButtonElement : MonoBehaviour
    {
        public ButtonElementActionType ActionType;

        // NGUI sends OnClick to the tapped object.
        private void OnClick()
        {
            if (ActionType == ButtonElementActionType.Close)
            {
                EventNotificationSystem.EventNotificationSystem.Global.Post(this, new global::TutorialSystem.EventMessage.CloseTutorial());
            }
            else
            {
                EventNotificationSystem.EventNotificationSystem.Global.Post(this, new TutorialScreenTapMessage());
            }
        }
    }
}
