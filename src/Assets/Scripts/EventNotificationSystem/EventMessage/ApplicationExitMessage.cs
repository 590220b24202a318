namespace Assets.Scripts.EventNotificationSystem.EventMessage
{
    /// <summary>
    ///     Class ApplicationExitMessage.
    /// </summary>
    public class ApplicationExitMessage : EventMessageBase
    {
    }
}
