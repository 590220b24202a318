/*
 * Static helpers for SHA-1 hashing, a simple multiplicative checksum, time spans from the Unix
 * epoch, hex formatting of byte arrays and random identifiers. DeviceIdString is read from Android
 * settings through the Unity Java bridge, and DeviceIdHash is derived from it; both are set once,
 * when the class is first initialized.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;

namespace Assets.SyleLin.Tools {
    public static class UMDTools {
        public static readonly string PlatformId = "googleplay";
        private static readonly DateTime UnixEraStartTime = new DateTime(1970, 1, 1);
        /// <summary>
        /// Static initializers run in textual order, so DeviceIdString is filled before
        /// GetDeviceIdHash reads it; swapping these two lines would hash null. Any exception from
        /// the Java calls surfaces as a TypeInitializationException on first use of UMDTools.
        /// </summary>
        public static readonly string DeviceIdString = GetDeviceIdString();
        public static readonly byte[] DeviceIdHash = GetDeviceIdHash();

        public static byte[] CalcHash(byte[] data) {
            var sha1 = new SHA1CryptoServiceProvider();
            var hashVal = sha1.ComputeHash(data);
            return hashVal;
        }

        /// <summary>
        /// Returns HashString without '-'
        /// </summary>
        /// <param name="data">Data</param>
        public static string CalcHashStr(byte[] data) {
            byte[] hash = CalcHash(data);
            // BitConverter.ToString yields pairs like "0A-FF", and removing the dashes leaves
            // "0AFF", so a SHA-1 hash becomes 40 uppercase hex characters.
            string hashStr = BitConverter.ToString(hash).Replace("-", string.Empty);
            return hashStr;
        }

        public static byte[] CalcHash(string data) {
            var sha1 = new SHA1CryptoServiceProvider();
            var hashVal = sha1.ComputeHash(System.Text.Encoding.UTF8.GetBytes(data));
            return hashVal;
        }

        /// <summary>
        /// Returns HashString without '-'
        /// </summary>
        /// <param name="data">Data</param>
        public static string CalcHashStr(string data) {
            byte[] hash = CalcHash(data);
            string hashStr = BitConverter.ToString(hash).Replace("-", string.Empty);
            return hashStr;
        }

        public static uint CalcCRC(string data) {
            uint crc = 0u;
            for (int i = 0; i < data.Length; i++) {
                // Multiplies by 31, then XORs in the character code; uint arithmetic wraps modulo
                // 2^32 under the default unchecked context. For "ab": 0 becomes 97, then 97*31 =
                // 3007, and 3007 XOR 98 = 3037.
                crc = ((crc*31u)^data[i]);
            }
            return crc;
        }

        public static uint CalcCRC(byte[] data) {
            uint crc = 0u;
            for (int i = 0; i < data.Length; i++) {
                crc = ((crc*31u)^data[i]);
            }
            return crc;
        }

        public static TimeSpan FromUnixEra(this DateTime dt) {
            // The epoch value has an unspecified DateTimeKind and Subtract ignores Kind, so
            // callers must pass a UTC time for the span to mean Unix time.
            return dt.Subtract(UnixEraStartTime);
        }

        public static string HashToString(this byte[] hash) {
            return BitConverter.ToString(hash).Replace("-", string.Empty);
        }

        /// <summary>
        /// Returns Android Device Id as string.
        /// </summary>
        /// <returns>Device ID as string</returns>
        private static string GetDeviceIdString() {
            var up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            var ca = up.GetStatic<AndroidJavaObject>("currentActivity");
            var resolver = ca.Call<AndroidJavaObject>("getContentResolver");
            var secure = new AndroidJavaClass("android.provider.Settings$Secure");
            var androidId = secure.CallStatic<string>("getString", resolver, "android_id");

            return androidId;
        }

        private static byte[] GetDeviceIdHash() {
            return CalcHash(DeviceIdString);
        }

        /// <summary>
        /// System Language + Platform + string.Format("{0:X}", seconds) + string.Format("{0:X}", time
        /// </summary>
        public static string GetUniqueID() {
            var rnd = new System.Random();

            var unixDateTime = new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc);
            // Seconds elapsed since the reference instant above; Convert.ToUInt64 rounds this to a
            // whole number before hex formatting.
            var ms = (DateTime.UtcNow - unixDateTime).TotalSeconds;
            {
                // Joins the system language, the platform, the seconds value, milliseconds since
                // app start taken from Time.time, and a random number, with each number in
                // uppercase hex and the parts separated by dashes.
                string uid = string.Format("{0}-{1}-{2}-{3}-{4}",
                    Application.systemLanguage,
                    PlatformId,
                    string.Format("{0:X}", Convert.ToUInt64(ms)),
                    string.Format("{0:X}", Convert.ToUInt64(Time.time * 1000)),
                    string.Format("{0:X}", rnd.Next(Int32.MaxValue)));
                return uid;
            }
        }

        public static string GetRandomString(int length) {
            var random = new System.Random();
            // Repeats the 36-character alphabet length times and picks one random character from
            // each copy; a length of 0 gives an empty string.
            return new string(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", length)
                .Select(s => s[random.Next(s.Length)]).ToArray());
        }
    }
}
