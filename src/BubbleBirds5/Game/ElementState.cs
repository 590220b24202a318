namespace BubbleBirds5.Game
{
    /// <summary>
    /// Where a piece is in the chain work of one shot; Default (0) means untouched.
    /// </summary>
    public enum ElementState
    {
        Default = 0,
        Matched,
        Updated,
        Reset,
        Blownup,
        Active,
        Modified,
        Dropped,
        Bleak
    }
}
