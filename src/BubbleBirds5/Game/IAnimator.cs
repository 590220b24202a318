/*
 * Declares an animator's source type, completion flag, current state, initialisation with optional
 * data, and stop.
 */
using BubbleBirds5.SpineAnim.Animations;

namespace BubbleBirds5.Game
{
    public interface IAnimator
    {
        AnimSourceType SourceTypeAnim { get; }
        bool IsCompletedAnim { get; }
        AnimationState CurrentAnimationState { get; }
        void OnInitAnimator(object data = null);
        void StopAnimation();
    }
}
