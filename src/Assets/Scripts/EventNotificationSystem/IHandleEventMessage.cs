namespace Assets.Scripts.EventNotificationSystem
{
    /// <typeparam name="T">type of the message received</typeparam>
    public interface IHandleEventMessage<T>
    {
        /// <summary>
        /// Receives a message together with the object that posted it.
        /// </summary>
        void Handle(object sender, T eventMessage);
    }
}
