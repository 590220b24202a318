using System;

namespace Melteria.XsfClient.Utils
{
    /// <summary>
    /// Turns the server's Unix timestamp into a date.
    /// </summary>
    public static class TimeUtils
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// The timestamp is in seconds since 1970-01-01 UTC; the date returned is in UTC.
        /// </summary>
        public static DateTime UnixTimeStampToDateTime(double timestamp)
        {
            return UnixEpoch.AddSeconds(timestamp);
        }
    }
}
