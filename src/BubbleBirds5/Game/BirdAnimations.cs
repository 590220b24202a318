namespace BubbleBirds5.Game
{
    /// <summary>
    /// Animations the board builder starts on a bird, as ints for StartAnim; same numbers as
    /// AnimSubTypeDefault.
    /// </summary>
    public enum BirdAnimations
    {
        Idle = AnimSubTypeDefault.idle,
        Spawn = AnimSubTypeDefault.init,
        Respawn = AnimSubTypeDefault.generate
    }
}
