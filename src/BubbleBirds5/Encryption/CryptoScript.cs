using System;
using System.Text;

namespace BubbleBirds5.Encryption
{
    /// <summary>
    /// A reversible transform of its own (XOR with a fixed project key, then Base64) so that saved
    /// state and copied content read back; no original key or format.
    /// Encrypted text is the Base64 form of the bytes XORed with a fixed key, so it is plain ASCII
    /// and can be written as bytes (Crypt) and read back as a string (Decrypt).
    /// </summary>
    public static class CryptoScript
    {
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("bubble-shooter-save-key");

        /// <summary>
        /// Returns the encrypted form of the bytes as ASCII bytes.
        /// </summary>
        public static byte[] Crypt(byte[] data)
        {
            return Encoding.ASCII.GetBytes(Convert.ToBase64String(Xor(data)));
        }

        /// <summary>
        /// Returns the encrypted form of the UTF-8 text.
        /// </summary>
        public static string CryptToStr(string text)
        {
            return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(text)));
        }

        /// <summary>
        /// Reverses Crypt and CryptToStr and returns the UTF-8 text.
        /// </summary>
        public static string Decrypt(string text)
        {
            return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(text)));
        }

        private static byte[] Xor(byte[] data)
        {
            var result = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                result[i] = (byte)(data[i] ^ Key[i % Key.Length]);
            }
            return result;
        }
    }
}
