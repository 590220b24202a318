namespace BubbleBirds5.Game
{
    /// <summary>
    /// Bird kinds the board builder counts; Normal is the plain coloured bird.
    /// </summary>
    public enum BirdType
    {
        Normal = ElementType.BirdSimple
    }
}
