/*
 * Tutorial command that fades one element's widget alpha over Duration seconds using UniRx.
 * Execute sets alpha to 0, then subscribes a per-frame update that recomputes alpha and a one-shot
 * timer that stops the update and sets the final value. With UseAsync the command ends at once
 * while the fade keeps running; otherwise it ends when the timer fires.
 */
using System;
using Assets.Scripts.TutorialSystem.Base;
using Assets.Scripts.TutorialSystem.View;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.TutorialSystem.Commands
{
    public class SetTutorialElementFadeAnimation : AbstractCommand
    {
        #region fields

        public ElementType Type;
        public string ElementID;
        public FadeAnimationType FadeAnimationType;
        public float Duration;
        public bool UseAsync;

        /// <summary>
        /// Looked up once in Execute; null means no fade is started.
        /// </summary>
        private TutorialElementView _tutorialElement;

        private float _target;
        private float _start;
        private float _timeCounter;

        /// <summary>
        /// Two separate containers, so the frame updates and the timer can each be cleared; the end
        /// handler clears both.
        /// </summary>
        private CompositeDisposable _updateDisposable = new CompositeDisposable();
        private CompositeDisposable _timerDisposable = new CompositeDisposable();

        #endregion

        #region methods

        public override void Execute()
        {
            if (LogEnable)
            {
                Debug.LogFormat("[{0}] Execute - OK, elemetType: {1}, elementID: {2}", GetType().Name, Type, ElementID);
            }
            _tutorialElement = TutorialCommandProvider.GetElementView(Type, ElementID);
            PrepareFadeAnimation();
            // A missing element ends the command here, since no timer was subscribed that could
            // end it later.
            if(UseAsync || _tutorialElement == null) EndCommand();
        }


        #endregion

        #region private

        /// <summary>
        /// Stops the per-frame updates and snaps alpha to its final value (0 for a fade-out, 1
        /// otherwise), so the last frame's small shortfall never remains.
        /// </summary>
        private void OnFadeAnimationEnd()
        {
            _updateDisposable.Clear();
            _timerDisposable.Clear();

            _tutorialElement.SetWidgetAlpha(FadeAnimationType == Assets.Scripts.TutorialSystem.View.FadeAnimationType.FadeOut ? _start : _target);
            if (UseAsync) return;
            EndCommand();
        }

        private void PrepareFadeAnimation()
        {
            // Fixed range 0 to 1; a fade-out is derived from it as 1 minus the fade-in value
            // rather than by swapping the bounds.
            _start = 0;
            _target = 1;
            if (_tutorialElement != null)
            {
                _tutorialElement.SetWidgetAlpha(_start);

                Observable.EveryUpdate().Subscribe(x => { UpdateInterval(); }).AddTo(_updateDisposable);
                Observable.Timer(TimeSpan.FromSeconds(Duration)).Subscribe(x =>
                {
                    OnFadeAnimationEnd();
                }).AddTo(_timerDisposable);
            }
        }


        private void UpdateInterval()
        {
            // Example: Duration 2 and 0.5 s elapsed give progress 0.25, so a fade-in sets alpha
            // 0.25 and a fade-out 0.75; Mathf.Lerp clamps progress above 1.
            var progress = _timeCounter / Duration;
            var lerpValue = Mathf.Lerp(_start, _target, progress);
            float animatedValue;
            if (FadeAnimationType == Assets.Scripts.TutorialSystem.View.FadeAnimationType.FadeOut)
            {
                animatedValue = _target - lerpValue;
            }
            else
            {
                animatedValue = lerpValue;
            }

            _tutorialElement.SetWidgetAlpha(animatedValue);
            // Time is added after alpha is set, so the first frame uses elapsed time 0.
            _timeCounter += Time.deltaTime;
        }
        #endregion
    }
}
