/*
 * One leaderboard entry pairing a user with a score and a position number, comparable so that
 * sorting puts higher scores first.
 */
using System;
using Boomlagoon.JSON;
using CalveVel.Users;

namespace CalveVel.Model.HighScores
{
	public class HighScoreResult : IHighScoreResult, IComparable
	{
		public HighScoreResult(int number, int scores, User user)
		{
			Number = number;
			Scores = scores;
			User = user;
		}

		public int Number
		{
			get;
			set;
		}

		public int Scores { get; private set; }

		public User User { get; private set; }

		public int CompareTo (object obj)
		{
			var tmp = obj as IHighScoreResult;
			if(tmp == null)
			{
				return -1;
			}

			// This 80 against other 100 gives 20, so this sorts after; a non-entry gives -1.
			return tmp.Scores - Scores;
		}

		public JSONObject ToJSON()
		{
			return new JSONObject()
			{
				{"Number", Number},
				{"Scores", Scores},
				{"User", User.ToJSON()}
			};
		}

		public override string ToString()
		{
			return ToJSON().ToString();
		}
	}
}
