namespace BubbleBirds5.Model.Permanents {
    /// <summary>
    ///Keep in mind! These identifiers are synchronized with the PermanentItemType from server!
    /// </summary>
    public enum PermanentType {
        /// <summary>
        /// none is 4, not 0, so default(PermanentType) is UnlimLives; compare against none
        /// explicitly.
        /// </summary>
        UnlimLives = 0,
        SuperBird = 1,
        ExtendAimer = 2,
        NoAds = 3,
        none = 4
    }
}
