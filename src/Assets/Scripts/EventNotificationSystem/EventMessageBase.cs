namespace Assets.Scripts.EventNotificationSystem
{
    /// <summary>
    ///     Class EventMessageBase.
    /// </summary>
    public abstract class EventMessageBase
    {
        /// <summary>
        ///     Gets a value indicating whether this instance is used.
        /// </summary>
        /// <value><c>true</c> if this instance is used; otherwise, <c>false</c>.</value>
        public bool IsUsed { get; private set; }

        /// <summary>
        ///     Uses this instance.
        /// </summary>
        public void Use()
        {
            // Marks the message as handled; the flag can never be cleared again.
            this.IsUsed = true;
        }
    }
}
