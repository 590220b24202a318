/*
 * One initialization step that reports completion through a callback and can be destroyed.
 */
using System;

namespace BubbleBirds5.Initializer
{
    public interface IInitializeItem
    {
        void Initialize(Action onComplete);
        void Destroy();
    }
}
