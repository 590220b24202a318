/*
 * JSON keys for the app version answer: an updates section, the live version and a critical flag.
 */
namespace Melteria.XsfClient.Modules.AppVersion
{
    internal static class Strings
    {
        public const string APPLICATION_UPDATES_KEY = "application_updates";
        public const string LIVE_VERSION_KEY = "live_version";
        public const string IS_CRITICAL_KEY = "is_critical";
    }
}
