/*
 * Plays a short smoke burst for an ice transformation and reports completion through a single
 * callback. PlayTransformAnimation shows the object and starts the tween after 0.2 seconds; the
 * callback fires and the object hides only when a shared counter reaches two completions, one of
 * which is the tween's. StopTransformAnimation cancels the tween and crack animation and drops the
 * callback.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace BubbleBirds5.Game
{
    public class IceAnimator : MonoBehaviour
    {
        [SerializeField]
        private tk2dSprite _smokeSprite;
        [SerializeField]
        private IAnimator _animationCrack;

        private int _animationCounter;
        private Action _animationCallback;

        public void InitIceAnimator()
        {
        }

        public void PlayTransformAnimation(Action callback)
        {
            _animationCounter = 0;
            _animationCallback = callback;
            gameObject.SetActive(true);
            // Invoke looks the method up by name, so renaming StartTweenAnimation breaks this
            // delay.
            Invoke("StartTweenAnimation", 0.2f);
        }

        public void StopTransformAnimation()
        {
            _animationCounter = 0;
            _animationCallback = null;
            gameObject.SetActive(false);
            // Tweens are targeted at gameObject, so this kill removes them; false means their
            // OnComplete does not run.
            DOTween.Kill(gameObject, false);
            _animationCrack.StopAnimation();
        }
        
        private void StartTweenAnimation()
        {
            _smokeSprite.gameObject.SetActive(true);
            DOTween.To(() => 0f, OnValueUpdated, 1f, 0.2f).OnComplete(TweenAnimationComplete).SetTarget(gameObject);
        }

        private void OnValueUpdated(float value)
        {
            // The value goes from 0 to 1 over 0.2 seconds: alpha falls from 1.5 to 0.5 and scale
            // grows from 0 to 4, giving alpha 1.0 and scale 2 at the halfway point.
            _smokeSprite.color = new Color(1f, 1f, 1f, 1.5f - value);
            _smokeSprite.scale = Vector3.one * 4f * value;
        }

        private void AnimationComplete(GameElementBase foo)
        {
            _animationCounter++;
            if (_animationCounter == 2)
            {
                if (_animationCallback != null)
                    _animationCallback();
                _smokeSprite.gameObject.SetActive(false);
                gameObject.SetActive(false);
            }
        }

        private void TweenAnimationComplete()
        {
            _animationCounter++;
            if (_animationCounter == 2)
            {
                if (_animationCallback != null)
                    _animationCallback();
                _smokeSprite.gameObject.SetActive(false);
                gameObject.SetActive(false);
            }
        }
    }
}
