using System;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

namespace CalveVel.Profile.Requests
{
	public class RequestBase: IRequest
	{
		protected RequestBase()
		{
		}

		public string FromID { get; protected set; }
		
		public string FromName{ get; protected set; }
		
		public string ToID { get; protected set; }
		
		public string ToName { get; protected set; }
		
		public RequestType Type { get; protected set; }

		public static RequestBase Create(string from, string fromName, string to, string toName, RequestType type)
		{
			return new RequestBase()
			{
				FromID = from,
				FromName = !string.IsNullOrEmpty(fromName) ? DecodeFromUtf8(fromName) : string.Empty,
				ToID = to,
				ToName = !string.IsNullOrEmpty(toName) ? DecodeFromUtf8(toName) : string.Empty,
				Type = type,
			};
		}
		
		private static string DecodeFromUtf8(string input)
		{
			var encodedString = input;
			var regex = new Regex(@"\\[uU]([0-9A-F]{4})", RegexOptions.IgnoreCase);
			encodedString = regex.Replace(encodedString, match => ((char)int.Parse(match.Groups[1].Value, NumberStyles.HexNumber)).ToString(CultureInfo.InvariantCulture));

			return encodedString;
		}

		public override bool Equals(object obj)
		{
			var request = obj as RequestBase;
			if (request == null)
				return false;
			else 
				return Equals((IRequest)request);
		}
		public bool Equals(IRequest other)
		{
			return string.Equals(FromID, other.FromID) && string.Equals(FromName, other.FromName) && string.Equals(ToID, other.ToID) && string.Equals(ToName, other.ToName) && Type == other.Type;
		}
		/// <summary>
		/// Fields are folded in the same order Equals compares them: multiply the running hash by
		/// 397 and XOR in the next field's hash, counting null as 0. The unchecked block lets the
		/// multiplications wrap instead of throwing on overflow.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				var hashCode = (FromID != null ? FromID.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (FromName != null ? FromName.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (ToID != null ? ToID.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (ToName != null ? ToName.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (int)Type;
				return hashCode;
			}
		}
	}
}
