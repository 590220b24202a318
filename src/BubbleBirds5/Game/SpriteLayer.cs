namespace BubbleBirds5.Game
{
    /// <summary>
    /// Sorting layers of the game scene, from back to front; rows for GameplaySettings.Game.GetLayer.
    /// </summary>
    public static class SpriteLayer
    {
        public const int Background = 0;
        public const int Elements = 1;
    }
}
