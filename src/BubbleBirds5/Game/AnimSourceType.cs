namespace BubbleBirds5.Game
{
    /// <summary>
    /// Which animation set an animator plays: the common bird set, the boss or the zombie.
    /// </summary>
    public enum AnimSourceType
    {
        common = 0,
        boss,
        zombie
    }
}
