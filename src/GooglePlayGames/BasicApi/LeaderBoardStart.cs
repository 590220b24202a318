/*
 * TopScores is 1 and PlayerCentered is 2, so the default value 0 names neither.
 */
namespace GooglePlayGames.BasicApi
{
    public enum LeaderboardStart
    {
        TopScores = 1,
        PlayerCentered = 2
    }
}
