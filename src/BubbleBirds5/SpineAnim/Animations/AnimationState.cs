namespace BubbleBirds5.SpineAnim.Animations
{
    /// <summary>
    /// Whether an animator is playing an animation or stopped.
    /// </summary>
    public enum AnimationState
    {
        Stop = 0,
        Play
    }
}
