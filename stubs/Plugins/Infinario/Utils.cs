// Stand-in for the Infinario SDK's Utils and Constants that its command classes under src/Infinario/Commands use.
using System;

namespace Infinario
{
    internal static class Utils
    {
        public static bool IsDoubleDefined(double value)
        {
            return !double.IsNaN(value) && !double.IsInfinity(value);
        }

        /// <summary>
        /// Seconds since 1970-01-01 UTC.
        /// </summary>
        public static double GetCurrentTimestamp()
        {
            return (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }
    }

    internal static class Constants
    {
        public const string ENDPOINT_TRACK = "crm/events";
        public const string ENDPOINT_UPDATE = "crm/customers";
    }
}
