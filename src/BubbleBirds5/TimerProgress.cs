/*
 * Turns elapsed time into progress. StartTimer tweens _curTimer toward _timer over _timer seconds,
 * and each tween update reports the fraction _curTimer / _timer, which reaches 1 when the tween
 * finishes.
 */
using System;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;


namespace BubbleBirds5
{
    namespace ProgressBar.Logic
    {
        public class TimerProgress : ProgressItemBase
        {
            private float _curTimer;
            private float _timer = 1f;

            public TimerProgress(ProgressType type, float timer)
            {
                _timer = timer;
                Type = type;
            }

            public void StartTimer()
            {
                DOTween.To(() => _curTimer, x => _curTimer = x, _timer, _timer)
                       .OnUpdate(() => UpdateTime())
                       .SetTarget(this);
            }

            public void StopTimer()
            {
                // Kills by target, which matches the SetTarget(this) in StartTimer.
                DOTween.Kill(this);
            }

            private void UpdateTime()
            {
                float val = _curTimer / _timer;
                UpdateProgress(val);
            }
        }
    }
}
