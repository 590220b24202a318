/*
 * One progress value of a given type, updated with a float, raising onChangeProgress with that
 * type.
 */
using System;

namespace BubbleBirds5.ProgressBar.Logic {
    public interface IProgressItem {
        event Action<ProgressType> onChangeProgress;
        ProgressType Type { get; }
        float Progress { get; }
        void UpdateProgress(float val);
        void Remove();
    }
}
