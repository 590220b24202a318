/*
 * Shared base for progress items: it holds a type and a progress value that only rises and is
 * capped at 1. It raises onChangeProgress with the item's type each time the stored value grows.
 * SimpleProgress adds only a constructor, so its value moves only through UpdateProgress.
 */
using System;


namespace BubbleBirds5
{
    namespace ProgressBar.Logic
    {
        public abstract class ProgressItemBase : IProgressItem
        {
            public event Action<ProgressType> onChangeProgress;

            private ProgressType _type = default(ProgressType);
            private float _progress = 0f;

            public ProgressType Type {
                get { return _type; }
                protected set { _type = value; }
            }

            public float Progress {
                get { return _progress; }
                protected set {
                    float val = value;
                    // Values over 1 are clamped, so 1.4 is stored as 1.
                    if (val > 1)
                    {
                        val = 1f;
                    }

                    // Equal, lower or negative values are dropped with no event, so after 0.6 a
                    // call with 0.3 changes nothing.
                    if (val > _progress)
                    {
                        _progress = val;
                        if (onChangeProgress != null)
                        {
                            onChangeProgress(Type);
                        }
                    }
                }
            }

            public virtual void UpdateProgress(float val)
            {
                Progress = val;
            }

            public virtual void Remove()
            {
            }
        }

        public class SimpleProgress : ProgressItemBase
        {
            public SimpleProgress(ProgressType type)
            {
                Type = type;
            }
        }
    }
}
