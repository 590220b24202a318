/*
 * Drives a bubble element's animation by sub-type. Init re-enables the idle Spine animation, while
 * each destroy-like sub-type disables it, deactivates the object and spawns the blow-up effect at
 * its position. Every branch reports completion immediately, so no case waits for an animation to
 * finish.
 */
using UnityEngine;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.SpineAnim;
using System.Collections;


namespace BubbleBirds5.Game
{
    public class BubbleAnimator : AnimatorBase
    {
        [SerializeField] AnimationType _typeBlowUpFX;
        [SerializeField] SpineAnimManager _animIdle;

        public override AnimSourceType SourceTypeAnim
        {
            get { return AnimSourceType.common; }
        }

        /// <summary>
        /// Maps the raw int passed to StartAnimation onto the default sub-type enum through the
        /// base helper.
        /// </summary>
        public AnimSubTypeDefault ConvertAnimType(int typeAnim)
        {
            return ConvertType<AnimSubTypeDefault>(typeAnim);
        }

        public override void OnInitAnimator(object data = null)
        {
        }

        public override void OnReInitAnimator(object data = null)
        {
            base.OnReInitAnimator(data);
        }
        
        public override void StartAnimation(int animationType, object data)
        {
            // The base call runs before the switch. Completion is signalled right after the effect
            // starts, not when it ends.
            base.StartAnimation(animationType, data);
            switch (ConvertAnimType(animationType))
            {
                case AnimSubTypeDefault.init:
                    _animIdle.IsEnable = true;
                    CompleteAnimation();
                    break;
                case AnimSubTypeDefault.blowUp:
                case AnimSubTypeDefault.finalAnimation:
                case AnimSubTypeDefault.drop:
                case AnimSubTypeDefault.match:
                case AnimSubTypeDefault.fastDestroy:
                    PlayDestroyAnim();
                    CompleteAnimation();
                    break;
                default:
                    CompleteAnimation();
                    break;
            }
        }
        
        private void PlayDestroyAnim()
        {
            _animIdle.IsEnable = false;
            // The effect position is read after deactivation; a transform still holds its position
            // on an inactive object.
            gameObject.SetActive(false);
	        // An empty table is passed as the effect's extra data.
	        var obj = new Hashtable();
            Singleton<GameElementEffects>.Instance.PlayEffect(_typeBlowUpFX, transform.position, null, obj);
        }
    }
}
