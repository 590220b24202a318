using System.IO;
using Boomlagoon.JSON;
using BubbleBirds5.Controller;
using BubbleBirds5.View.Game;
using CalveVel.Helpers.Singleton;
using CalveVel.Users;
using Facebook.Unity;
using Game.Tests.Game;
using Game.Tests.Support;
using UnityEngine;
using Xunit;

namespace Game.Tests.Social
{
    // A level's leaderboard in its load-out: a guest's table holds the guest's own points for the level
    // and the virtual friends the server's VirtualFriends.json gives that level; a Facebook player's
    // table is the server's, where a won level's points were sent.
    [Collection("Engine")]
    public class LeaderboardTests
    {
        static string Row(int row, string label)
        {
            return GameObject.Find("UIController/LeaderboardView/Panel/Scores/Player" + row + "/" + label).GetComponent<UILabel>().text;
        }

        /// <summary>Wins the level being played (its debug key), back to the map; the level's points.</summary>
        static int WinLevelOne(GameRun run)
        {
            run.Key(KeyCode.Space);
            ResultView result = Singleton<UIController>.Instance.Get<ResultView>();
            Assert.True(run.StepUntil(() => result.Showed, 20));
            run.Click("UIController/ResultView/CloseButton");
            Assert.True(run.StepUntilScene("(xHD) Menu", 30));
            run.Step(120);
            int points = PermanentSingleton<ProfileController>.Instance.Current.GetProgress().GetLevelProgress("Level 1").Points;
            Assert.True(points > 0);
            return points;
        }

        static void OpenLeaderboardOfLevelOne(GameRun run)
        {
            run.Click("Control_Point_01/_levelButton");
            Assert.True(run.StepUntil(() => GameObject.Find("UIController/LeaderboardView/Panel/Scores/Player1") != null, 10));
            run.Step(30);
        }

        [Fact]
        public void AWonLevelsScoreIsInItsLoadOutsLeaderboardWithTheVirtualFriends()
        {
            GameRun run = PlayLevelTests.BootToLevelOne();
            try
            {
                int points = WinLevelOne(run);
                OpenLeaderboardOfLevelOne(run);

                Assert.Equal("Player", Row(1, "Avatar/_nameLabel"));
                Assert.Equal(points.ToString("### ##0"), Row(1, "Scores"));
                Assert.Equal("1", Row(1, "Number"));
                Assert.Equal("Steve", Row(2, "Avatar/_nameLabel"));
                Assert.Equal("1 200", Row(2, "Scores"));
                Assert.Equal("Michael", Row(5, "Avatar/_nameLabel"));
                Assert.Equal("5", Row(5, "Number"));
            }
            finally
            {
                run.Delete();
            }
        }

        // A test's own Facebook login; the load-out's connect button signs the player in to the server,
        // level 1 won from that load-out sends its points as the server profile's "_points_Level 1", and
        // the level's load-out then shows the server's table: another Facebook player kept there first,
        // then this player's points.
        [Fact]
        public void AFacebookPlayersWonLevelIsInTheServersLeaderboard()
        {
            GameRun run = SocialStart.ToMap(server =>
            {
                File.WriteAllText(Path.Combine(server, "users.json"), "{\"users\":{\"2002\":{\"uid\":\"2002\",\"name\":\"Ann\",\"type\":\"facebook\",\"token\":\"t2002\"}},\"next\":1}");
                Directory.CreateDirectory(Path.Combine(server, "profiles"));
                File.WriteAllText(Path.Combine(server, "profiles", "2002.json"), "{\"_points_Level 1\":30000}");
            });
            try
            {
                run.Click("Control_Point_01/_levelButton");
                run.Step(30);
                FB.TestLogIn("1001");
                run.Click("UIController/LoadOutView/_connectFBButton");
                Assert.True(run.StepUntil(() => ProfileController.Instance.Current.User.Type == UserType.Facebook, 20));
                run.Step(60);
                run.Click("UIController/LoadOutView/_playButton");
                Assert.True(run.StepUntilScene("(xHD) Game", 30), run.ActiveSceneName);
                run.Step(90);
                int points = WinLevelOne(run);
                OpenLeaderboardOfLevelOne(run);

                JSONObject profile = JSONObject.Parse(File.ReadAllText(Path.Combine(run.ServerFolder, "profiles", "1001.json")));
                Assert.Equal(points, (int)profile.GetNumber("_points_Level 1"));
                Assert.Equal("Ann", Row(1, "Avatar/_nameLabel"));
                Assert.Equal("30 000", Row(1, "Scores"));
                Assert.Equal(points.ToString("### ##0"), Row(2, "Scores"));
                Assert.Equal("2", Row(2, "Number"));
            }
            finally
            {
                run.Delete();
            }
        }
    }
}
