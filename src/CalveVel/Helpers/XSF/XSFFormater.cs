/*
 * Converts between DateTime and one fixed ISO 8601 text form whose fraction is always the literal
 * .000000 followed by Z.
 */
using System;
using System.Globalization;

namespace CalveVel.Helpers.XSF
{
    public static class XSFFormater
    {
        /// <summary>
        /// ParseExact throws FormatException unless the text matches exactly, so an input fraction
        /// such as .123456 fails.
        /// </summary>
        public static DateTime ParseISO8601String(string str)
        {
            // The invariant culture is used for parsing.
            DateTime dt = DateTime.ParseExact(str, "yyyy-MM-dd'T'HH:mm:ss.000000'Z'", CultureInfo.InvariantCulture);
            return dt;
        }

        public static string ToISO8601String(DateTime d)
        {
            return d.ToString("yyyy-MM-ddTHH:mm:ss.000000Z", CultureInfo.InvariantCulture);
        }
    }
}
