namespace BubbleBirds5.Game
{
    /// <summary>
    /// Where a piece is in the chain work of one shot; Default (0) means untouched.
    /// </summary>
    public enum ElementState
    {
        Default = 0,
        // 1 to 6 share their numbers with GameChainConsts.ChainType: the chain builder casts
        // one to the other and compares them.
        Updated,
        Dropped,
        Destroyed,
        Blownup,
        Matched,
        Modified,
        Active,
        Reset,
        Bleak
    }
}
