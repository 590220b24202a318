/*
 * Formats a duration either as localized unit text, with a number and a unit suffix for each part,
 * or as a colon-separated hours:minutes:seconds clock. Unit suffixes are read from the
 * localization table on every access, so they follow the current language. ConvertTimeToString
 * picks the style from the TimeFormat and, for All, from the length of the span. GetLocalizeTime
 * sends Days and Hours to single-unit totals and every other format to the multi-unit builder,
 * while GetNumberTime builds the clock. The double overloads only convert seconds to a TimeSpan
 * first.
 */
using System;
using System.Text;
using I2.Loc;

namespace CalveVel.Helpers.Time
{
    public static class TimeHelper
    {
        /// <summary>
        /// Looked up on each access, never cached.
        /// </summary>
        public static string ShortLocalizeDays
        {
            get { return ScriptLocalization.Get("Common/ShortDay"); }
        }

        public static string ShortLocalizeHours
        {
            get { return ScriptLocalization.Get("Common/ShortHours"); }
        }

        public static string ShortLocalizeMin
        {
            get { return ScriptLocalization.Get("Common/ShortMin"); }
        }

        public static string ShortLocalizeSec
        {
            get { return ScriptLocalization.Get("Common/ShortSec"); }
        }

        public static string ConvertTimeToString(double timerInSeconds, TimeFormat timeFormat = TimeFormat.All,
            bool removeNullValue = false)
        {
            var timer = TimeSpan.FromSeconds(timerInSeconds);
            return ConvertTimeToString(timer, timeFormat, removeNullValue);
        }

        public static string ConvertTimeToString(TimeSpan timer, TimeFormat timeFormat = TimeFormat.All,
            bool removeNullValue = false)
        {
            string result;

            switch (timeFormat)
            {
                case TimeFormat.All:
                    // 86399 is one second short of a day, so 86400 s or more becomes two localized
                    // parts and anything shorter becomes a clock. For example, 90000 s gives "1"
                    // with the day suffix and "1" with the hour suffix, while 3725 s gives
                    // "1:02:05".
                    result = timer.TotalSeconds > 86399d
                        ? GetLocalizeTime(timer, 2, false, timeFormat, removeNullValue)
                        : GetNumberTime(timer);
                    break;
                case TimeFormat.Days:
                    result = GetLocalizeTime(timer, 2, false, timeFormat, removeNullValue);
                    break;
                case TimeFormat.Hours:
                    result = GetLocalizeTime(timer, 2, false, timeFormat, removeNullValue);
                    break;
                // ShortLocalize reaches GetLocalizeTimeAll through the default branch of
                // GetLocalizeTime.
                case TimeFormat.ShortLocalize:
                    result = GetLocalizeTime(timer, 2, false, timeFormat, removeNullValue);
                    break;
                // Any other format falls back to the clock.
                default:
                    result = GetNumberTime(timer);
                    break;
            }

            return result;
        }

        public static string GetLocalizeTime(double timerInSeconds, int countValue = 2, bool isFullLocalize = false,
            TimeFormat timeFormat = TimeFormat.All, bool removeNullValue = false)
        {
            var timer = TimeSpan.FromSeconds(timerInSeconds);
            return GetLocalizeTime(timer, countValue, isFullLocalize, timeFormat, removeNullValue);
        }

        public static string GetLocalizeTime(TimeSpan timer, int countValue = 2, bool isFullLocalize = false,
            TimeFormat timeFormat = TimeFormat.All, bool removeNullValue = false)
        {
            string result;

            switch (timeFormat)
            {
                case TimeFormat.Days:
                    result = GetLocalizeTimeDays(timer, isFullLocalize);
                    break;
                case TimeFormat.Hours:
                    result = GetLocalizeTimeHours(timer, isFullLocalize);
                    break;
                default:
                    result = GetLocalizeTimeAll(timer, countValue, isFullLocalize, removeNullValue);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Emits at most countValue parts, starting at the first non-zero unit from days down;
        /// after that every unit uses up a slot even when it is zero. With removeNullValue a zero
        /// part is left out but still uses its slot: with two slots, 3605 s (1 h 0 m 5 s) gives the
        /// hour and minute parts "1" and "0", only "1" with removeNullValue, and never the seconds.
        /// A zero span gives an empty string.
        /// </summary>
        private static string GetLocalizeTimeAll(TimeSpan timer, int countValue = 2, bool isFullLocalize = false,
            bool removeNullValue = false)
        {
            StringBuilder str = new StringBuilder();
            int qty = countValue;
            bool started = false;
            int v;
            bool isNull;

            //Days
            v = timer.Days;
            isNull = v == 0;
            // Days are only written when non-zero, because started is always false at this point,
            // so they need no removeNullValue check.
            if (!isNull || started)
            {
                if (qty > 0)
                {
                    started = true;
                    str.Append(string.Format("{0}{1}", v, ShortLocalizeDays));
                    qty--;
                }
            }

            //Hours
            v = timer.Hours;
            isNull = v == 0;
            if (!isNull || started)
            {
                if (qty > 0)
                {
                    if (!removeNullValue || !isNull)
                    {
                        if (started)
                            str.Append(" ");
                        str.Append(string.Format("{0}{1}", v, ShortLocalizeHours));
                    }

                    started = true;
                    qty--;
                }
            }

            //Minutes
            v = timer.Minutes;
            isNull = v == 0;
            if (!isNull || started)
            {
                if (qty > 0)
                {
                    if (!removeNullValue || !isNull)
                    {
                        if (started)
                            str.Append(" ");
                        str.Append(string.Format("{0}{1}", v, ShortLocalizeMin));
                    }

                    started = true;
                    qty--;
                }
            }

            //Seconds
            v = timer.Seconds;
            isNull = v == 0;
            if (!isNull || started)
            {
                if (qty > 0)
                {
                    if (!removeNullValue || !isNull)
                    {
                        if (started)
                            str.Append(" ");
                        str.Append(string.Format("{0}{1}", v, ShortLocalizeSec));
                    }

                    started = true;
                    qty--;
                }
            }

            return str.ToString();
        }

        private static string GetLocalizeTimeHours(TimeSpan timer, bool isFullLocalize = false)
        {
            // TotalHours is fractional and formatted with the current culture, so 5400 s gives
            // "1.5" (or "1,5") plus the suffix and a trailing space, and spans over a day stay in
            // this one number.
            return string.Format("{0}{1} ", timer.TotalHours, ShortLocalizeHours);
        }
        
        private static string GetLocalizeTimeDays(TimeSpan timer, bool isFullLocalize = false)
        {
            // Same shape for days: 129600 s gives 1.5 and the day suffix with a trailing space.
            return string.Format("{0}{1} ", timer.TotalDays, ShortLocalizeDays);
        }

        public static string GetNumberTime(double timerInSeconds, int countValue = 3)
        {
            var timer = TimeSpan.FromSeconds(timerInSeconds);
            return GetNumberTime(timer);
        }

        /// <summary>
        /// Hours use TotalHours, so they are not capped at 23, and they are written only when
        /// non-zero; minutes and seconds are written whenever slots remain. The first part written
        /// is unpadded and later parts have two digits: 3725 s gives "1:02:05", 125 s gives "2:05"
        /// and 90000 s gives "25:00:00".
        /// </summary>
        public static string GetNumberTime(TimeSpan timer, int countValue = 3)
        {
            StringBuilder str = new StringBuilder();

            int qty = countValue;
            bool started = false;
            //Hours
            int value = (int) timer.TotalHours;

            if (value > 0 || started)
            {
                if (qty > 0)
                {
                    started = true;
                    // qty equals countValue only for the first part written, which is why only
                    // that part skips the zero padding.
                    str.Append(string.Format(qty != countValue ? "{0:00}" : "{0}", value));
                    qty--;

                    // A colon follows a part only when another slot is left, so the result never
                    // ends in a colon.
                    if (qty > 0)
                        str.Append(":");
                }
            }

            value = timer.Minutes;
            if (value >= 0 || started)
            {
                if (qty > 0)
                {
                    started = true;
                    str.Append(string.Format(qty != countValue ? "{0:00}" : "{0}", value));
                    qty--;

                    if (qty > 0)
                        str.Append(":");
                }
            }

            value = timer.Seconds;
            if (value >= 0 || started)
            {
                if (qty > 0)
                {
                    started = true;
                    str.Append(string.Format(qty != countValue ? "{0:00}" : "{0}", value));
                    qty--;
                }
            }

            return str.ToString();
        }
    }
}
