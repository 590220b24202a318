namespace Assets.Scripts.EventNotificationSystem.EventMessage
{
    /// <summary>
    ///     Class ApplicationPauseMessage.
    /// </summary>
    public class ApplicationPauseMessage : EventMessageBase
    {
        /// <summary>
        ///     The pause
        /// </summary>
        public bool Pause;

        /// <summary>
        ///     Initializes a new instance of the <see cref="ApplicationPauseMessage" /> class.
        /// </summary>
        /// <param name="pause">if set to <c>true</c> [pause].</param>
        public ApplicationPauseMessage(bool pause)
        {
            // True when the app is paused and false when it resumes.
            this.Pause = pause;
        }
    }
}
