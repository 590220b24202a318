/*
 * Drives an on-screen loading bar from the global progress events. When enabled, it subscribes and
 * pulls the current value from ProgressBarController. Each higher value then becomes a new target
 * that the fill tweens toward, while values at or above 0.9 jump straight to the target.
 */
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.ProgressBar.Logic;
using DG.Tweening;
using UnityEngine;
using CalveVel.Helpers.Singleton;


namespace BubbleBirds5
{
    namespace ProgressBar.View
    {
        public class ProgessBarLoadingView : MonoBehaviour
        {
            [SerializeField]
            private UIProgressBar _uiProgress;
            [SerializeField]
            private AnimationCurve _progressLerp;

            /// <summary>
            /// _curProgress is what the bar displays; _newProgress is the highest target received
            /// so far.
            /// </summary>
            private float _curProgress = 0f;
            private float _newProgress = 0f;

            [SerializeField]
            private float _timeLerp = 1f;

            float Progress
            {
                get { return _curProgress; }
                set {
                    // Only values above the last target are taken, so the bar never moves back.
                    if(value > _newProgress)
                    {
                        _newProgress = value;

                        // Near the end the tween is cancelled and the fill snaps, so a target of
                        // 0.95 shows at once.
                        if (_newProgress >= 0.9f)
                        {
                            DOTween.Kill(this);
                            _curProgress = _newProgress;
                        }
                        else
                        {
                            RestartLerpFillProgress();
                        }
                        UpdateView();
                    }
                }
            }

            void OnEnable()
            {
                NGUITools.SetActive(_uiProgress.gameObject, true);
                GEvents.AddListener<GE_Common.UpdateProgressBar>(OnChangeProgress);

                Progress = PermanentSingleton<ProgressBarController>.Instance.GetProgress();
                UpdateView();
            }

            private void OnDisable()
            {
                GEvents.RemoveListener<GE_Common.UpdateProgressBar>(OnChangeProgress);
            }

            private void OnChangeProgress(GE_Common.UpdateProgressBar data)
            {
                Progress = data.Progress;
            }

            private void RestartLerpFillProgress()
            {
                DOTween.Kill(this);
                // The tween duration comes from the curve evaluated at the target, not from the
                // distance left.
                float timeLerp = _progressLerp.Evaluate(_newProgress);

                // Tagging the tween with this lets DOTween.Kill(this) cancel it before a new one
                // starts.
                DOTween.To(() => _curProgress, x => _curProgress = x, _newProgress, timeLerp)
                        .SetEase(Ease.Linear)
                        .OnUpdate(() => UpdateView())
                        .SetTarget(this);
            }


            private void UpdateView()
            {
                _uiProgress.value = Progress;
            }
        }
    }
}
