namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Possible values for constraining automatically displayed
    /// popup messages.  These values are copied from the android
    /// Gravity constants.  Choose an appropriate position on the
    /// screen to show messages.
    /// </summary>
    public enum Gravity
    {
        /// <summary>
        /// TOP (0x30) and CENTER_HORIZONTAL (0x01) use separate bits, so TOP | CENTER_HORIZONTAL
        /// gives 0x31, although the enum has no [Flags] attribute.
        /// </summary>
        TOP = 0x30,
        BOTTOM = 0x50,
        LEFT = 0x03,
        RIGHT = 0x05,
        CENTER_HORIZONTAL = 0x01
    }
}
