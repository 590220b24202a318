using System.Linq;
using BubbleBirds5.Controller;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Leaderboard;
using CalveVel.Helpers.Singleton;
using CalveVel.Model.HighScores;
using CalveVel.Profile.Progress;
using Game.Tests.Support;
using Xunit;

namespace Game.Tests.Social
{
    [Collection("Engine")]
    public class LeaderboardTests
    {
        static DataCashLeaderboard Ask(GameRun run, string level)
        {
            DataCashLeaderboard table = null;
            var request = new GE_Leaderboard.GetLeaderboard { idLevel = level };
            request.onCompleted = t => table = t;
            GEvents.Report(request);
            run.StepUntil(() => table != null, 10);
            return table;
        }

        [Fact]
        public void AWonLevelsScoreIsInThatLevelsTableWithTheVirtualFriends()
        {
            using (GameRun run = SocialStart.Start())
            {
                PermanentSingleton<DataUserLeaderboard>.Instance.ToString();
                run.Step(30);
                string me = ProfileController.Instance.Current.User.ID;

                DataCashLeaderboard before = Ask(run, "Level 1");
                // The level is won with 2500 points, as the game's progress controller reports it.
                PermanentSingleton<DataUserLeaderboard>.Instance.UpdateMyScoreToLastLeaderboard(LevelProgress.Create("Level 1", 3, 2500));
                DataCashLeaderboard after = Ask(run, "Level 1");

                Assert.Same(before, after);
                IHighScoreResult[] rows = after.table.GetResults().ToArray();
                Assert.Equal(5, rows.Length);
                Assert.Equal(me, rows[0].User.ID);
                Assert.Equal(2500, rows[0].Scores);
                Assert.Equal(new[] { 1200, 900, 650, 300 }, rows.Skip(1).Select(r => r.Scores));
                Assert.Equal("Steve", rows[1].User.Info.Name);
            }
        }
    }
}
