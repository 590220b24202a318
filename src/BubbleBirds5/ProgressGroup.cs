/*
 * Averages the progress of its child items into its own progress. It also carries a weight,
 * KoefProgress, that a parent such as LoadingProgress uses to scale this group's share. Each added
 * child is subscribed, so any child's rise recomputes the average, and Remove tears the children
 * down.
 */
using System.Collections.Generic;

namespace BubbleBirds5
{
    namespace ProgressBar.Logic
    {
        public class ProgressGroup : ProgressItemBase
        {
            float _koefProgress = 1f;
            List<IProgressItem> _progresses = new List<IProgressItem>();

            public ProgressGroup(ProgressType type, float koefProgress)
            {
                Type = type;
                KoefProgress = koefProgress;
            }


            public IEnumerable<IProgressItem> Progresses {
                get { return _progresses; }
            }

            public float KoefProgress {
                get { return _koefProgress; }
                private set { _koefProgress = value; }
            }

            public void AddProgress(IProgressItem progress)
            {
                // A child already in the group is not subscribed a second time.
                if (!_progresses.Contains(progress))
                {
                    progress.onChangeProgress += OnChangeProgress;
                    _progresses.Add(progress);
                }
            }

            public IProgressItem GetProgressItem(ProgressType type)
            {
                IProgressItem item = _progresses.Find(x => x.Type == type);
                return item;
            }

            public override void Remove()
            {
                foreach (IProgressItem progress in _progresses)
                {
                    // Each child's own Remove runs before this group stops listening to it.
                    progress.Remove();
                    progress.onChangeProgress -= OnChangeProgress;
                }

                _progresses.Clear();

                base.Remove();
            }

            private void OnChangeProgress(ProgressType obj)
            {
                float newProgress = 0f;
                foreach (IProgressItem item in _progresses)
                {
                    newProgress += item.Progress;
                }

                // Children at 0.2 and 0.6 give 0.4; the base setter then keeps it only if it
                // exceeds the group's current value.
                Progress = newProgress / (1f * _progresses.Count);
            }
        }
    }
}
