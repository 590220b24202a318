using Game.Tests.Support;
using GooglePlayGames;
using Xunit;

namespace Game.Tests.Social
{
    [Collection("Engine")]
    public class PlayGamesTests
    {
        // The settings' Play Games popup: its achievements and leaderboard buttons ask the Play Games
        // screens only of a signed-in player (the boot's sign-in reports not signed in).
        [Fact]
        public void TheSettingsAskTheAchievementsScreenOfPlayGamesOnlyWhenSignedIn()
        {
            PlayGamesPlatform.TestReset();
            GameRun run = SocialStart.ToMap();
            try
            {
                run.Click("UIController/MapMenuView/SettingsButton");
                run.Step(30);
                run.Click("SettingsController/_settingsView/_gpgsButton");
                run.Step(30);
                run.Click("SettingsController/_gpgsPopupView/_achievementsButton");
                run.Step(5);
                Assert.DoesNotContain(run.Log, l => l.Contains("ShowAchievementsUI was asked for"));

                // Signing in between two taps on the same popup shows that the buttons check the
                // state at each tap, not when the popup opened.
                PlayGamesPlatform.TestSignIn("player-1");
                run.Click("SettingsController/_gpgsPopupView/_achievementsButton");
                run.Click("SettingsController/_gpgsPopupView/_leaderBoardButton");
                run.Step(5);

                Assert.Contains(run.Log, l => l.Contains("ShowAchievementsUI was asked for"));
                Assert.Contains(run.Log, l => l.Contains("ShowLeaderboardUI was asked for"));
            }
            finally
            {
                run.Delete();
            }
        }
    }
}
