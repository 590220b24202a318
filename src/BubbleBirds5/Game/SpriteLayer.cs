namespace BubbleBirds5.Game
{
    /// <summary>
    /// Sorting layers of the game scene, from back to front.
    /// </summary>
    public enum SpriteLayer
    {
        Background = 0,
        Elements
    }
}
