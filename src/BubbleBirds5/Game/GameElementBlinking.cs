/*
 * Adds a repeating face animation to animated elements. InitAnimation stores a play callback and,
 * on its first call, schedules StartFaceAnimation after a random delay. That launches one
 * coroutine which, while enabled, rolls a percentage each period and invokes the callback if the
 * element is on screen and not under an active cloud. Flags stop a second coroutine and a second
 * initialisation. Completing a destroy-type animation cancels the pending invoke, and stopping any
 * animation clears all flags and the callback so the element can be initialised again after
 * pooling.
 */
using System;
using System.Collections;
using Game.GameElements.GameComponent;
using CalveVel.Helpers.Singleton;
using UnityEngine;

namespace BubbleBirds5.Game
{

    public class GameElementBlinking : GameElementAnimated
    {
        private Action _storedAction;
        private bool _faceAnimationInit;
        private bool _faceAnimationScheduled;
        private bool _faceAnimationEnabled;
        private int _animationChance;
        private int _animationPeriod;
        private int _animationRndPeriod;

        public void InitAnimation(int animationChance, int animationPeriod, int animationRndPeriod, Action playAction)
        {
            // The callback is replaced on every call, even when the animation is already
            // initialised.
            _storedAction = playAction;
            if (!_faceAnimationInit)
            {
                _animationChance = animationChance;
                _animationPeriod = animationPeriod;
                _animationRndPeriod = animationRndPeriod;

                _faceAnimationInit = true;
                // _faceAnimationInit is already true, so this call only sets the enabled flag and
                // queues an invoke when the flag was false; StartFaceAnimation ignores a second
                // invoke while a loop is scheduled.
                SetAnimationEnabled(true, animationChance, animationPeriod, animationRndPeriod);
                // The delay in seconds runs from 1 to _animationPeriod: with a period of 5,
                // Next(5) yields 0–4, giving 1–5 seconds.
                Invoke("StartFaceAnimation", GameUtils.Instance.GetRandomGenerator().Next(_animationPeriod) + 1);
            }
        }

        public void SetAnimationEnabled(bool isEnabled, int animationChance, int animationPeriod, int animationRndPeriod)
        {

            // Repeated calls with the same value do nothing, so enabling twice schedules only
            // once.
            if (_faceAnimationEnabled == isEnabled)
            {
                return;
            }
            
            _faceAnimationEnabled = isEnabled;
            if (isEnabled)
            {
                // Enabling before initialisation reuses the stored callback, which is null on a
                // reset element.
                if(!_faceAnimationInit)
                    InitAnimation(animationChance, animationPeriod, animationRndPeriod, _storedAction);
                else
                    Invoke("StartFaceAnimation", GameUtils.Instance.GetRandomGenerator().Next(_animationPeriod) + 1);
            }
            else
                CancelInvoke("StartFaceAnimation");
        }

        private void CancelInvoke(GameElementBase foo)
        {
            CancelInvoke("StartFaceAnimation");
            // Also clears the scheduled flag so a later StartFaceAnimation is not blocked.
            _faceAnimationScheduled = false;
        }

        void PlayBlinkAnimation()
        {
            if (_storedAction != null)
            {
                _storedAction();
            }
        }

        void StartFaceAnimation()
        {
            // An inactive object cannot run coroutines, and the flag keeps a second invoke from
            // starting a parallel loop.
            if (gameObject.activeInHierarchy && !_faceAnimationScheduled)
            {
                StartCoroutine(ScheduleFaceAnimation());
                _faceAnimationScheduled = true;
            }
        }

        IEnumerator ScheduleFaceAnimation()
        {
            while (_faceAnimationEnabled)
            {
                // Blinks only at or below the top bound and without an active cloud. Next(100)
                // gives 0–99 and the test is <=, so a chance of 85 passes on 86 of 100 values.
                if(transform.position.y <= GameUtils.Instance.GetTopBound() && GetModifierState(GameComponentType.Cloud) != GameComponentState.Active && GameUtils.Instance.GetRandomGenerator().Next(100) <= _animationChance)
                {
                    PlayBlinkAnimation();
                }
                // The wait is period plus 0 to rndPeriod−1 seconds; with 5 and 5 that is 5 to 9
                // seconds, and an rndPeriod of 0 gives a fixed wait.
                yield return new WaitForSeconds(_animationPeriod + GameUtils.Instance.GetRandomGenerator().Next(_animationRndPeriod));
            }
            // Reached once disabled, so a later StartFaceAnimation can start a new loop.
            _faceAnimationScheduled = false;
        }
        protected override void OnCompleteAnim(int typeAnim, object data)
        {
            base.OnCompleteAnim(typeAnim, data);
            var animType = AnimatorBase.ConvertType<AnimSubTypeDefault>(typeAnim);
            switch (animType)
            {
                case AnimSubTypeDefault.blowUp:
                case AnimSubTypeDefault.finalAnimation:
                case AnimSubTypeDefault.drop:
                case AnimSubTypeDefault.match:
                    // Cancels the queued start and clears the scheduled flag after blow-up, final,
                    // drop or match animations finish.
                    CancelInvoke(this);
                    break;
            }
        }

        protected override void OnStopAnim(int typeAnim, object data)
        {
            // State is cleared before the base hook, so InitAnimation can run afresh when the
            // element is reused.
            ResetAnimatedElement();
            base.OnStopAnim(typeAnim, data);
        }

        private void ResetAnimatedElement()
        {
            _faceAnimationEnabled = false;
            _faceAnimationInit = false;
            _faceAnimationScheduled = false;
            _storedAction = null;
        }
    }
}
