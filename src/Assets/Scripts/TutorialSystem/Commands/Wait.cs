/*
 * Tutorial command that ends only after Duration seconds: Execute starts a UniRx timer and returns
 * without ending, and the timer callback ends it later.
 */
using System;
using Assets.Scripts.TutorialSystem.Base;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.TutorialSystem.Commands
{
    public class Wait : AbstractCommand
    {
        #region fields

        public float Duration;

        private readonly CompositeDisposable _disposable = new CompositeDisposable();

        #endregion

        #region methods

        public override void Execute()
        {
            if (LogEnable)
            {
                Debug.LogFormat("[{0}] Execute - OK, duration: {1}", GetType().Name, Duration);
            }
            Observable.Timer(TimeSpan.FromSeconds(Duration)).Subscribe(x =>
            {
                OnDurationEnd();

            }).AddTo(_disposable);
        }

        private void OnDurationEnd()
        {
            if (LogEnable)
            {
                Debug.LogFormat("[{0}] OnDurationEnd - OK, duration: {1}", GetType().Name, Duration);
            }
            // The subscription is cleared before EndCommand, so the timer no longer holds the
            // finished command.
            _disposable.Clear();
            EndCommand();
        }

        #endregion
    }
}
