/*
 * Values start at 1, so the default value 0 matches no named member.
 */
namespace GooglePlayGames.BasicApi
{
	public enum LeaderboardCollection
	{
		Public = 1,
		Social = 2,
    }


}
