/*
 * Plays one star pop at a given local position: the star grows from zero to full size and shrinks
 * back over two seconds, then hides itself and runs the caller's callback. Requests made while a
 * pop is running are ignored, and IsBusy lets a caller pick an idle star.
 */
using DG.Tweening;
using System;
using UnityEngine;

namespace BubbleBirds5.Space
{
    public class AnimatedStarController : MonoBehaviour
    {
        private Action _onAnimationComplete;

        public bool IsBusy { get; private set; }

        public void StartStarAnimation(float xPosition, float yPosition, Action completeCallback)
        {
            if (IsBusy)
            {
                // A request made while busy is dropped along with its callback.
                return;
            }
            IsBusy = true;
            _onAnimationComplete = completeCallback;
            gameObject.transform.localScale = Vector3.zero;
            gameObject.transform.localPosition = new Vector3(xPosition, yPosition, 0);
            gameObject.SetActive(true);
            // Tweens a value from 0 to 1 over 2 seconds; SetTarget ties the tween to this
            // GameObject, so DOTween can find or kill it through that object.
            DOTween
                .To(() => 0f, StarAnimationUpdate, 1, 2)
                .OnComplete(StarAnimationComplete)
                .SetTarget(gameObject);
        }

        private void StarAnimationUpdate(float value)
        {
            // Triangle pulse: a value of 0 gives scale 0, 0.25 gives 0.5, 0.5 gives 1, and 1 gives
            // 0 again.
            float a = 1 - Math.Abs(2 * value - 1);
            gameObject.transform.localScale = new Vector3(a, a, 1);
        }

        private void StarAnimationComplete()
        {
            gameObject.SetActive(false);
            // Busy is cleared before the callback runs, so the callback can start this star again.
            IsBusy = false;
            _onAnimationComplete?.Invoke();
        }
    }
}
