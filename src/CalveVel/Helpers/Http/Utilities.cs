using System;

namespace CalveVel.Helpers.Http
{
    /// <summary>
    /// Small shared helpers for timeout counting.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// Whole seconds from the Unix epoch; callers only compare two results, so the epoch is
        /// just a common base.
        /// </summary>
        public static long TotalSeconds(DateTime dateTime)
        {
            return (long)(dateTime - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }
    }
}
