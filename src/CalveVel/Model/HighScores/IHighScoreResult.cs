/*
 * Declares a user's score entry. Extending IComparable lets entries be sorted, and Number can be
 * set.
 */
using System;

using CalveVel.Users;

namespace CalveVel.Model.HighScores {
	public interface IHighScoreResult : IComparable {
		int Number { get; set; }
		int Scores { get; }
		User User { get; }
	}
}
