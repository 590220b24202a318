/*
 * Tutorial events carrying a tutorial id string that starts empty; the sealed subclass adds no
 * data.
 */
using BubbleBirds5.Events;

namespace BubbleBirds5.Game.Tutorial
{
    public class TutorialEventBase : EventBase
    {
        public string IdTutorial = string.Empty;
    }

    public sealed class ChangeStateGameTutorial : TutorialEventBase
    {
    }
}
