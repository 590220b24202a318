using System;

namespace BubbleBirds5.GPGS
{
    /// <summary>
    /// Google Play Games services the game uses: start-up, and the achievements and leaderboard
    /// screens; Dispose stops it.
    /// </summary>
    public interface IPlayGameManager : IDisposable
    {
        void Initialize();
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }
}
