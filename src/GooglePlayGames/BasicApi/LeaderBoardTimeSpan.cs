/*
 * Daily is 1 through AllTime at 3, so the default value 0 matches no member.
 */
namespace GooglePlayGames.BasicApi
{
	public enum LeaderboardTimeSpan
	{
		Daily = 1,
		Weekly = 2,
		AllTime = 3,
    }
}
