/*
 * Takes a completion callback separately from Initialize, and can be destroyed.
 */
using System;

namespace BubbleBirds5
{
    public interface IInitializable
    {
        void SetCompleteCallback(Action onComplete);
        void Initialize();
        void Destroy();
    }
}
