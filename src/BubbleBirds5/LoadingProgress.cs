/*
 * Combines several progress groups into one weighted loading value. Each group added is subscribed
 * to, and whenever any group's progress rises, the total is rebuilt as the sum of each group's
 * progress scaled by its share of all weights.
 */
using System.Collections.Generic;


namespace BubbleBirds5
{
    namespace ProgressBar.Logic
    {
        public class LoadingProgress: ProgressItemBase
        {
            /// <summary>
            /// Sum of KoefProgress over all groups, refreshed on each AddProgress.
            /// </summary>
            private float _commonKoef = 0f;
            private List<ProgressGroup> _progresses = new List<ProgressGroup>();

            public LoadingProgress(ProgressType type)
            {
                Type = type;
            }


            public IEnumerable<ProgressGroup> Progresses {
                get { return _progresses; }
            }

            public IProgressItem GetProgressItem(ProgressType type)
            {
                // Returns null when no group has that type.
                ProgressGroup item = _progresses.Find(x => x.Type == type);
                return item;
            }

            public void AddProgress(ProgressGroup progress)
            {
                if (!_progresses.Contains(progress))
                {
                    progress.onChangeProgress += OnChangeProgress;
                    _progresses.Add(progress);
                    RecalculateCommonKoef();
                }
            }

            /// <summary>
            /// Tears down each group and drops its subscription before the base cleanup runs.
            /// </summary>
            public override void Remove()
            {
                foreach (ProgressGroup progressGroup in _progresses)
                {
                    progressGroup.Remove();
                    progressGroup.onChangeProgress -= OnChangeProgress;
                }

                _progresses.Clear();

                base.Remove();
            }

            private void OnChangeProgress(ProgressType obj)
            {
                float newProgress = 0f;

                foreach (ProgressGroup progressGroup in _progresses)
                {
                    // For weights 1 and 3 with progress 1.0 and 0.5, the shares are 0.25 and 0.75,
                    // giving 0.25 + 0.375 = 0.625.
                    float localProgress = progressGroup.Progress * (progressGroup.KoefProgress / _commonKoef);
                    newProgress += localProgress;
                }
                
                // The base setter keeps the value only if it is higher, clamped to 1.
                Progress = newProgress;
            }

            private void RecalculateCommonKoef()
            {
                _commonKoef = 0f;
                foreach(ProgressGroup progressGroup in _progresses)
                {
                    _commonKoef += progressGroup.KoefProgress;
                }
            }
        }
    }
}
