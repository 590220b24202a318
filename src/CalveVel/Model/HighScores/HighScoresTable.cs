/*
 * Holds a ranked list of high-score results and builds it from three sources: a fixed two-entry
 * default, a server JSON reply, or one player's level progress. Sort orders the results by
 * descending Scores and rewrites each Number to its 1-based position, and Replace calls it after
 * swapping an entry. Lookups match users either by equality or by an ID string. GetResults hands
 * out the list itself, so callers see later changes.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using System.Linq;
using CalveVel.Profile.Progress;
using CalveVel.Users;

namespace CalveVel.Model.HighScores
{
	public class HighScoresTable
	{
		private List<IHighScoreResult> _results;

		private HighScoresTable()
		{
			_results = new List<IHighScoreResult>();
		}

		/// <summary>
		/// Each access builds a new table. After Sort, the 7000 entry becomes Number 1 and the 5000
		/// entry Number 2, whatever numbers were passed in.
		/// </summary>
		public static HighScoresTable Default
		{
			get
			{
				var highScoreTable = new HighScoresTable();

				var user = User.Empty;
				var highScoreLuxuryAchivement = new HighScoreResult(2, 5000, user);
				highScoreTable._results.Add(highScoreLuxuryAchivement);

				user = User.Empty;
				var highScoreAchivement = new HighScoreResult(1, 7000, user);
				highScoreTable._results.Add(highScoreAchivement);

				highScoreTable.Sort();

				return highScoreTable;
			}
		}

		public static HighScoresTable Create(User currentUser, string json)
		{
			return Create(currentUser, JSONObject.Parse(json));
		}

		/// <summary>
		/// Entries in "top" get place numbers from their array position, counting from 1. An entry
		/// missing uid or name is dropped but still uses up its place, so with three entries where
		/// the second lacks a name, the kept results are numbered 1 and 3.
		/// </summary>
		public static HighScoresTable Create(User currentUser, JSONObject jsonObject)
		{
			HighScoresTable highScoresTable = new HighScoresTable();
			if (jsonObject.ContainsKey("top"))
			{
				int place = 1;

				var jsonLevelScoreArray = jsonObject.GetArray("top");
				int iCount = jsonLevelScoreArray.Length;
				for (int i = 0; i < iCount; i++)
				{
					int value = 0;
					string uid = string.Empty;
					string name = string.Empty;
					if (jsonLevelScoreArray[i].Obj.ContainsKey("points"))
					{
						value = (int) jsonLevelScoreArray[i].Obj.GetNumber("points");
					}

					if (jsonLevelScoreArray[i].Obj.ContainsKey("uid"))
					{
						uid = jsonLevelScoreArray[i].Obj.GetString("uid");
					}

					if (jsonLevelScoreArray[i].Obj.ContainsKey("name"))
					{
						name = jsonLevelScoreArray[i].Obj.GetString("name");
					}

					if (!string.IsNullOrEmpty(uid) && !string.IsNullOrEmpty(name))
					{
						var result = new HighScoreResult(place, value,
							User.Create(UserType.Facebook, uid, new UserInfo(uid, name, 0, GenderType.Unknown)));
						highScoresTable._results.Add(result);
					}

					place++;
				}
			}

			// The current user's own result from "my_place" and "my_value" is appended only when
			// no "top" entry already has that ID. It keeps the server's place and is not
			// re-sorted.
			if (jsonObject.ContainsKey("my_place"))
			{
				int place = (int) jsonObject.GetNumber("my_place");
				int value = (int) jsonObject.GetNumber("my_value");
				var result = highScoresTable.GetResult(currentUser.ID);
				if (result == null)
				{
					result = new HighScoreResult(place, value, currentUser.Clone());
					highScoresTable._results.Add(result);
				}
			}

			return highScoresTable;
		}

		public static HighScoresTable Create(User user, ILevelProgress levelProgress)
		{
			HighScoresTable highScoresTable = new HighScoresTable();
			highScoresTable._results.Add(levelProgress != null
				? levelProgress.ToHighScoreResult(user)
				: new HighScoreResult(1, 0, user));
			return highScoresTable;
		}

		public void Sort()
		{
			// Negating CompareTo puts higher scores first. Equal scores may come out in either
			// order because List.Sort is not stable.
			_results.Sort((x, y) => -x.Scores.CompareTo(y.Scores));
			for (int i = 0; i < _results.Count; i++)
			{
				_results[i].Number = i + 1;
			}
		}

		/// <summary>
		/// Only the first entry whose User.ID matches is swapped. With no match nothing changes and
		/// no sort runs.
		/// </summary>
		public void Replace(string userID, IHighScoreResult result)
		{
			for (int i = 0; i < _results.Count; i++)
			{
				if (_results[i].User.ID.Equals(userID))
				{
					_results[i] = result;
					Sort();
					break;
				}
			}
		}

		public IEnumerable<IHighScoreResult> GetResults()
		{
			return _results;
		}

		public bool Contains(string userID)
		{
			return _results.FindIndex(x => x.User.Info.ID == userID) >= 0;
		}

		public bool Contains(User user)
		{
			return _results.FindIndex(x => x.User.Equals(user)) >= 0;
		}

		public IHighScoreResult GetResult(User user)
		{
			return _results.Find(x => x.User.Equals(user));
		}

		public IHighScoreResult GetResult(string userID)
		{
			return _results.Find(x => x.User.Info.ID.Equals(userID));
		}

		/// <summary>
		/// Duplicates are judged by the results' own Equals, not by user.
		/// </summary>
		public void AddUser(IHighScoreResult addUser)
		{
			if (!_results.Contains(addUser))
			{
				_results.Add(addUser);
			}
		}

		public int CountUsers
		{
			get { return _results.Count; }
		}
	}
}
