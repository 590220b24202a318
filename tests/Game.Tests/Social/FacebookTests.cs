using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Share;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.View.Game;
using CalveVel.Helpers.Http;
using CalveVel.Helpers.Singleton;
using CalveVel.Users;
using Facebook.Unity;
using Game.Tests.Support;
using UnityEngine;
using Xunit;

namespace Game.Tests.Social
{
    [Collection("Engine")]
    public class FacebookTests
    {
        // The settings' and the load-out's Facebook buttons while the sign-in reports not logged in: each
        // asks the sign-in, whose refusal the game logs; the player stays a guest with no first-connect
        // reward and the load-out keeps offering the connect. The level played from that load-out and
        // won then shows its result and returns to the map.
        [Fact]
        public void TheFacebookButtonsWhileNotLoggedInKeepTheGuestAndGiveNoReward()
        {
            FB.TestReset();
            GameRun run = SocialStart.ToMap();
            try
            {
                float coins = ProfileController.Instance.Current.Currency.GetCurrency("goldCoins").Value;
                run.Click("UIController/MapMenuView/SettingsButton");
                run.Step(30);
                run.Click("SettingsController/_settingsView/_fbConnectButton");
                run.Step(120);
                Assert.Single(run.Log.FindAll(l => l.Contains("FBManager login: ERROR!")));

                run.Click("SettingsController/_settingsView/_closeButton");
                run.Step(30);
                run.Click("Control_Point_01/_levelButton");
                run.Step(30);
                run.Click("UIController/LoadOutView/_connectFBButton");
                run.Step(120);

                Assert.Equal(2, run.Log.FindAll(l => l.Contains("FBManager login: ERROR!")).Count);
                Assert.NotNull(GameObject.Find("UIController/LoadOutView/_connectFBButton"));
                Assert.Equal(UserType.Anonymus, ProfileController.Instance.Current.User.Type);
                Assert.Equal(coins, ProfileController.Instance.Current.Currency.GetCurrency("goldCoins").Value);

                run.Click("UIController/LoadOutView/_playButton");
                Assert.True(run.StepUntilScene("(xHD) Game", 30), run.ActiveSceneName);
                run.Step(90);
                run.Key(KeyCode.Space);
                Assert.True(run.StepUntil(() => Singleton<UIController>.Instance.Get<ResultView>().Showed, 20));
                run.Click("UIController/ResultView/CloseButton");
                Assert.True(run.StepUntilScene("(xHD) Menu", 30), run.ActiveSceneName);
            }
            finally
            {
                run.Delete();
            }
        }

        [Fact]
        public void AShareWhoseLoginFailsIsAnsweredAsNotShared()
        {
            FB.TestReset();
            using (GameRun run = SocialStart.Start())
            {
                PermanentSingleton<ShareController>.Instance.ToString();
                IShareResult direct = null;
                bool? shared = null;

                PermanentSingleton<FBManager>.Instance.ShareLink("http://game.example", "title", "text", "http://game.example/p.png", r => direct = r);
                var share = new GE_Common.Share { IdShare = "win", UrlPicture = "http://game.example/p.png", Title = "t", Description = "d" };
                share.onShare = (ok, id) => shared = ok;
                GEvents.Report(share);
                run.StepUntil(() => direct != null && shared.HasValue, 30);

                Assert.NotNull(direct);
                Assert.True(direct.Cancelled);
                Assert.False(shared);
            }
        }

        // A forced init after the SDK session has ended, with the token still kept by the game: the
        // caller is answered with the kept token.
        [Fact]
        public void AForcedInitWithAKeptTokenButNoSdkSessionAnswersTheCaller()
        {
            FB.TestReset();
            using (GameRun run = SocialStart.Start())
            {
                FB.TestLogIn("1001");
                HttpResult first = null, second = null;
                PermanentSingleton<FBManager>.Instance.GetAccessToken(r => first = r, true);
                Assert.True(run.StepUntil(() => first != null, 10));

                FB.TestReset();
                FB.Init(null);
                PermanentSingleton<FBManager>.Instance.GetAccessToken(r => second = r, true);
                Assert.True(run.StepUntil(() => second != null, 10));
                Assert.Equal(HttpResult.ResponseStatesEnum.OK, second.ResponseState);
            }
        }

        // A share done outside a level, as from the challenge window on the map, where no level is current.
        [Fact]
        public void AShareOutsideALevelIsLogged()
        {
            FB.TestReset();
            using (GameRun run = SocialStart.Start())
            {
                Assert.Null(LevelController.Instance.CurrentLevel);
                global::Controller.AnalyticsController.Instance.LogFacebookSharing("challenge_window");
                Assert.Contains(run.Log, l => l.Contains("LogFacebookSharing - OK, location - challenge_window"));
            }
        }
    }
}
