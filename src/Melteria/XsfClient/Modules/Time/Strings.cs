/*
 * Keys for the time answer: the server time and a punishment value.
 */
namespace Melteria.XsfClient.Modules.Time
{
    internal static class Strings
    {
        public const string SERVER_TIME_KEY = "server_time";
        public const string PUNISHMENT_KEY = "punishment";
    }
}
