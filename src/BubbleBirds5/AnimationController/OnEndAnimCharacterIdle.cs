/*
 * An animator state behaviour that, whenever its state is entered, tells the character animation
 * component on the same GameObject that the happy idle has ended.
 */
using UnityEngine;
using BubbleBirds5.View.Animation;

namespace BubbleBirds5.AnimationController
{
    public class OnEndAnimCharacterIdle : StateMachineBehaviour
    {
        BaseCharacterAnimation characterAnim;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            UpdateAnimIdle(animator);
        }

        private void UpdateAnimIdle(Animator animator)
        {
            // The lookup is repeated on each entry until it succeeds, so a missing component just
            // skips the notification.
            if (characterAnim == null)
            {
                characterAnim = animator.gameObject.GetComponent<BaseCharacterAnimation>();
            }

            if (characterAnim != null)
            {
                characterAnim.OnEndAnimIdleHappy();
            }
        }
    }
}
