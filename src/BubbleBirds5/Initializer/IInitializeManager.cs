/*
 * Collects initialization items, optionally with dependencies on other items, starts them with a
 * completion callback, and offers Destroy.
 */
using System;

namespace BubbleBirds5.Initializer
{
    public interface IInitializeManager
    {
        void AddInitItem(IInitializeItem item);
        void AddDependentInitItem(IInitializeItem currentItem, params IInitializeItem[] dependencies);
        void StartInit(Action onComplete);
        void Destroy();
    }
}
