/*
 * UI side of a tutorial, given an id and a bool completion callback, then shown or hidden.
 */
using System;

namespace BubbleBirds5.Game.Tutorial {
    public interface IGameTutorialUI {
        bool IsShowTutorial { get; }
        void Initialize(string idTutorial, Action<bool> onComplete);
        void ShowTutorial();
        void HideTutorial();
        void ResetForTest();
    }
}
