/*
 * Contract for one tutorial: it is set up with an event manager over TutorialEventBase and a UI,
 * then started, reset or destroyed, while read-only flags report its progress.
 */
using BubbleBirds5.Events;

namespace BubbleBirds5.Game.Tutorial {
    public interface IGameTutorial {
        void Initialize(EventsManager<TutorialEventBase> eventManager, IGameTutorialUI _ui);
        void Start();
        void Reset();
        void ResetForTest();
        void Destroy();

        string IdTutorial { get; }
        string PathForLoadUI { get; }

        bool IsStarted { get; }
        bool IsShow { get; }
        bool IsCanStart { get; }
        bool IsComplete { get; }

        bool IsMeetsConditionsStart { get; }
    }
}
