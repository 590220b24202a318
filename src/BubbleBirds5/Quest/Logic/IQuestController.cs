/*
 * Quest controller whose Initialize signals completion through a callback.
 */
using System;

namespace BubbleBirds5.Quest.Logic {
    public interface IQuestController {
        void Initialize(Action onComplete);
    }
}
