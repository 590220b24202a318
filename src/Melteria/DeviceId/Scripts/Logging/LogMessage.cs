namespace Melteria.DeviceId.Scripts.Logging
{
    /// <summary>
    /// One message of the device-id lookup for the log handler.
    /// </summary>
    public class LogMessage
    {
        public LogMessage(MessageType type, string text)
        {
            Type = type;
            Text = text;
        }

        public MessageType Type { get; private set; }
        public string Text { get; private set; }
    }
}
