/*
 * Holds a single key constant for server time.
 */
namespace CalveVel.Helpers.XSF.ClientModules.Time
{
    internal static class TimeConsts
    {
        public const string SERVER_TIME_KEY = "server_time";
    }
}
