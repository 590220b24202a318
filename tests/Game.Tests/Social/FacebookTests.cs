using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Share;
using BubbleBirds5.GlobalEvents;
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
        // The load-out's and the settings' Facebook buttons while the sign-in reports not logged in: each
        // asks the sign-in, whose refusal the game logs; the player stays a guest with no first-connect
        // reward and the load-out keeps offering the connect.
        [Fact]
        public void TheFacebookButtonsWhileNotLoggedInKeepTheGuestAndGiveNoReward()
        {
            FB.TestReset();
            GameRun run = SocialStart.ToMap();
            try
            {
                float coins = ProfileController.Instance.Current.Currency.GetCurrency("goldCoins").Value;
                run.Click("Control_Point_01/_levelButton");
                run.Step(30);
                run.Click("UIController/LoadOutView/_connectFBButton");
                run.Step(120);
                Assert.Single(run.Log.FindAll(l => l.Contains("FBManager login: ERROR!")));
                Assert.NotNull(GameObject.Find("UIController/LoadOutView/_connectFBButton"));

                run.Click("UIController/LoadOutView/_closeButton");
                run.Step(30);
                run.Click("UIController/MapMenuView/SettingsButton");
                run.Step(30);
                run.Click("SettingsController/_settingsView/_fbConnectButton");
                run.Step(120);

                Assert.Equal(2, run.Log.FindAll(l => l.Contains("FBManager login: ERROR!")).Count);
                Assert.Equal(UserType.Anonymus, ProfileController.Instance.Current.User.Type);
                Assert.Equal(coins, ProfileController.Instance.Current.Currency.GetCurrency("goldCoins").Value);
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
    }
}
