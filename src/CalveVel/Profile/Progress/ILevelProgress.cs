/*
 * Declares per-level progress: stars, previous stars, points, level number and attempts. It raises
 * Change, round-trips through JSON, merges with other progress and converts to a high-score result
 * for a given user.
 */
using System;

using Boomlagoon.JSON;

using CalveVel.Model.HighScores;
using CalveVel.Users;

namespace CalveVel.Profile.Progress {
	public interface ILevelProgress {
		event Action<ILevelProgress> Change;
		string LevelID { get; }
		int Stars { get; }
		int OldStars { get; }
		int Points { get; }
		int LevelNumber { get; }
		/// <summary>
		/// Attemps is the only property here with a setter.
		/// </summary>
		int Attemps { get; set; }
		void Init( string str );
		void Init( JSONObject obj );
		JSONObject ToJSON();
		ILevelProgress Clone();
		void ResetOldStars();

		void Merge( ILevelProgress progress );
		IHighScoreResult ToHighScoreResult(User user);
	}
}
