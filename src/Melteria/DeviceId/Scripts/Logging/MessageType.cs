/*
 * Severity levels for device id log messages.
 */
namespace Melteria.DeviceId.Scripts.Logging
{
    public enum MessageType
    {
        Info,
        Warning,
        Error
    }
}
