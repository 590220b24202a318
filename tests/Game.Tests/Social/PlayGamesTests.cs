using System.Linq;
using BubbleBirds5.GPGS;
using Game.Tests.Support;
using GooglePlayGames;
using Xunit;

namespace Game.Tests.Social
{
    [Collection("Engine")]
    public class PlayGamesTests
    {
        [Fact]
        public void TheAchievementsScreenIsAskedOfPlayGamesOnlyWhenSignedIn()
        {
            PlayGamesPlatform.TestReset();
            using (GameRun run = SocialStart.Start())
            {
                var manager = new PlayGameManager();
                manager.Initialize();

                manager.ShowAchievementsUI();
                Assert.DoesNotContain(run.Log, l => l.Contains("ShowAchievementsUI was asked for"));

                PlayGamesPlatform.TestSignIn("player-1");
                manager.ShowAchievementsUI();
                manager.ShowLeaderboardUI();

                Assert.Contains(run.Log, l => l.Contains("ShowAchievementsUI was asked for"));
                Assert.Contains(run.Log, l => l.Contains("ShowLeaderboardUI was asked for"));
            }
        }
    }
}
