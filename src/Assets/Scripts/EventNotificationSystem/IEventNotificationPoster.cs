namespace Assets.Scripts.EventNotificationSystem
{
    /// <summary>
    /// Sends a message of any type to subscribers of that type.
    /// </summary>
    public interface IEventNotificationPoster
    {
        /// <typeparam name="T">type of message. Could be any class or structure</typeparam>
        void Post<T>(object sender, T eventMessage);
    }
}
