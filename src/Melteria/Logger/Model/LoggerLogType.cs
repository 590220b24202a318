/*
 * Log severities declared in order from Debug up to Fatal.
 */
namespace Melteria.Logger.Model {
    public enum LoggerLogType {
        Debug,
        Info,
        Warning,
        Error,
        Fatal
    }
}
