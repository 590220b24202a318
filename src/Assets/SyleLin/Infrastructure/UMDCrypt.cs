/*
 * Masks data by XOR-ing each byte with a key derived from the class constants, cycling through the
 * key by index, so applying the byte overload twice returns the original bytes. The string
 * overload encodes the text as UTF-8, masks it, and decodes the result as UTF-8. IsXmlCrypted and
 * IsJSonCrypted test whether text begins with the masked form of a fixed prefix.
 */
using System.Globalization;
using System.Text;

namespace Assets.SyleLin.Infrastructure
{
	internal class UMDCrypt
	{
		#region Fields

		private const string X1 = "very";
		private const string X2 = "very_";
		private const string X3 = "hard";

		private static readonly string AdditionalKey = 60.ToString(CultureInfo.InvariantCulture);
		private static readonly string Password = X1 + X2 + X2 + X1 + AdditionalKey + X3;

		#endregion

		#region Constructors

		public UMDCrypt()
		{
		}

		#endregion

		#region Static public methods

		public static string Crypt(string text)
		{
			return Algorithm(Encoding.UTF8.GetBytes(text), Encoding.UTF8.GetBytes(Password), Password.Length);
		}

		public static byte[] Crypt(byte[] bytes)
		{
			return AlgorithmBytes(bytes, Encoding.UTF8.GetBytes(Password), Password.Length);
		}

		#endregion

		#region Static private methods

		/// <summary>
		/// Key byte i % passworLength is applied at index i. Example: with a 3-byte key k, index 3
		/// is XOR-ed with k[0], because 3 % 3 = 0.
		/// </summary>
		private static byte[] AlgorithmBytes(byte[] text, byte[] password, int passworLength)
		{
			var outPut = new byte[text.Length];
			for (var i = 0; i < text.Length; i++)
				outPut[i] = (byte) (text[i] ^ password[i%passworLength]);

			return outPut;
		}

		private static string Algorithm(byte[] text, byte[] password, int passworLength)
		{
			var outPut = AlgorithmBytes(text, password, passworLength);
			return Encoding.UTF8.GetString(outPut, 0, outPut.Length);
		}

		#endregion

		public static bool IsXmlCrypted(string text)
		{
			return text.StartsWith(Crypt("<?xml"));
		}

		public static bool IsJSonCrypted(string text)
		{
			return text.StartsWith(Crypt("["));
		}
	}
}
