/*
 * Collects the top-level progress items of a loading screen and reports their unweighted average
 * as one bar value. Each item's change triggers a recomputation that is sent as a global
 * UpdateProgressBar event, and a remembered previous value keeps the reported figure from going
 * down. When a ChangeShowLoading event reports the screen hidden, all items are removed and the
 * remembered value is reset.
 */
using System.Collections.Generic;
using BubbleBirds5.GlobalEvents;
using CalveVel.Helpers.Singleton;


namespace BubbleBirds5
{
    namespace ProgressBar.Logic
    {
        public class ProgressBarController : PermanentSingleton<ProgressBarController>
        {
            List<IProgressItem> _progresses = new List<IProgressItem>();
            /// <summary>
            /// -1 is below any average of progress values, so the first computed result is always
            /// accepted.
            /// </summary>
            private float _prevCommonProgress = -1f;
            /// <summary>
            /// One event object is reused for every report.
            /// </summary>
            private GE_Common.UpdateProgressBar _changeProgress = new GE_Common.UpdateProgressBar();

            public override void Init()
            {
                GEvents.AddListener<GE_Common.ChangeShowLoading>(OnChangeLoadingScreen);
                base.Init();
            }

            public override void Dispose()
            {
                base.Dispose();
            }


            /// <summary>
            /// Duplicates are ignored, so an item is subscribed only once.
            /// </summary>
            public void AddProgress(IProgressItem progress)
            {
                if (!_progresses.Contains(progress))
                {
                    progress.onChangeProgress += OnChangeProgress;
                    _progresses.Add(progress);
                }
            }

            public void RemoveProgress(IProgressItem progress)
            {
                if (_progresses.Contains(progress))
                {
                    progress.onChangeProgress -= OnChangeProgress;
                    progress.Remove();
                    _progresses.Remove(progress);
                }
            }

            public IProgressItem GetProgressItem(ProgressType type)
            {
                IProgressItem item = _progresses.Find(x => x.Type == type);
                return item;
            }

            public void ClearAllProgress()
            {
                // Resetting the floor lets the next loading start again from 0.
                ResetValueProgress();
                foreach (IProgressItem progress in _progresses)
                {
                    progress.Remove();
                    progress.onChangeProgress -= OnChangeProgress;
                }

                _progresses.Clear();
            }

            public void ResetValueProgress()
            {
                _prevCommonProgress = -1f;
            }

            public float GetProgress()
            {
                float progress = 0f;
                foreach (IProgressItem item in _progresses)
                {
                    progress += item.Progress;
                }

                // Items at 0.5 and 1.0 average to 0.75; if the previous result was 0.8, then 0.8
                // is returned instead.
                progress /= 1f * _progresses.Count;
                if(progress < _prevCommonProgress)
                {
                    progress = _prevCommonProgress;
                }
                else
                {
                    _prevCommonProgress = progress;
                }

                return progress;
            }

            private void OnChangeProgress(ProgressType type)
            {
                _changeProgress.Progress = GetProgress();
                GEvents.Report(_changeProgress, null);
            }


            private void OnChangeLoadingScreen(GE_Common.ChangeShowLoading data)
            {
                if (!data.isShow)
                {
                    ClearAllProgress();
                }
            }
        }
    }
}
