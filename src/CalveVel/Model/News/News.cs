using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Boomlagoon.JSON;

namespace CalveVel.Model.News
{
	public class News
	{
		private News()
		{
		}

		public News(string text, DateTime start, DateTime finish)
		{
			Text = text;
			Start = start;
			Finish = finish;
		}

		public string ID { get; private set; }

		public string Text { get; private set; }

		public string Link { get; private set; }

		public DateTime Start { get; private set; }

		public DateTime Finish { get; private set; }

		public static News Parse(string str)
		{
			return Parse(JSONObject.Parse(str));
		}

		public static News Parse(JSONObject obj)
		{
			var news = new News();

			if (obj.ContainsKey("id"))
			{
				news.ID = obj.GetNumber("id").ToString("G");
			}
			if (obj.ContainsKey("news"))
			{
				news.Text = DecodeFromUtf8(obj.GetString("news"));
			}
			if (obj.ContainsKey("date"))
			{
				news.Start = FromUnixEpochTime(obj.GetNumber("date"));
			}
			if (obj.ContainsKey("valid_until"))
			{
				news.Finish = FromUnixEpochTime(obj.GetNumber("valid_until"));
			}

			// Link keeps only the first match, but Replace swaps every match in the text for the
			// same prompt.
			Regex r = new Regex(@"((https?|ftp|file)\://|www.)[A-Za-z0-9\.\-]+(/[A-Za-z0-9\?\&\=;\+!'\(\)\*\-\._~%]*)*",
				RegexOptions.IgnoreCase);
			news.Link = r.Match(news.Text).Value;
			if (!string.IsNullOrEmpty(news.Link))
			{
				news.Text = r.Replace(news.Text, "(tap this message)");
			}

			return news;
		}

		private static string DecodeFromUtf8(string input)
		{
			Regex regex = new Regex(@"\\[uU]([0-9A-F]{4})", RegexOptions.IgnoreCase);
			string output = "...";
			output = regex.Replace(input,
				match =>
					((char) int.Parse(match.Groups[1].Value, NumberStyles.HexNumber)).ToString(
						CultureInfo.InvariantCulture));

			return output;
		}

		/// <summary>
		/// Seconds are added to the Unix epoch in UTC and the sum is converted to local time, so
		/// 86400 lands one day after the epoch.
		/// </summary>
		public static DateTime FromUnixEpochTime(double unixTime)
		{
			var dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			dt = dt.AddSeconds(unixTime);
			return dt.ToLocalTime();
		}

		public JSONObject ToJSON()
		{
			var objJSON = new JSONObject();
			objJSON.Add("id", ID);
			objJSON.Add("news", Text);
			objJSON.Add("date", Start.ToString("G"));
			objJSON.Add("valid_until", Finish.ToString("G"));
			return objJSON;
		}

		public override string ToString()
		{
			return ToJSON().ToString();
		}

		public override bool Equals(object obj)
		{
			var news = obj as News;
			if (news == null)
			{
				return false;
			}

			return Equals(news);
		}

		protected bool Equals(News other)
		{
			return string.Equals(ID, other.ID) && string.Equals(Text, other.Text) && Start.Equals(other.Start) &&
			       Finish.Equals(other.Finish);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				int hashCode = ID == null ? 0 : ID.GetHashCode();
				hashCode = (hashCode*397) ^ (Text == null ? 0 : Text.GetHashCode());
				hashCode = (hashCode*397) ^ Start.GetHashCode();
				hashCode = (hashCode*397) ^ (Finish.GetHashCode());
				return hashCode;
			}
		}
	}
}
