using System.Linq;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Share;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Model.Profile;
using CalveVel.Helpers.Http;
using CalveVel.Helpers.Singleton;
using CalveVel.Users;
using Facebook.Unity;
using Game.Tests.Support;
using Xunit;

namespace Game.Tests.Social
{
    [Collection("Engine")]
    public class FacebookTests
    {
        [Fact]
        public void ConnectingWhileNotLoggedInKeepsTheGuestAndGivesNoReward()
        {
            FB.TestReset();
            using (GameRun run = SocialStart.Start())
            {
                float coins = ProfileController.Instance.Current.Currency.GetCurrency("goldCoins").Value;
                bool answered = false;
                BubbleBirds5.Model.Profile.Profile answer = null;

                ProfileController.Instance.ConnectFB(p => { answered = true; answer = p; }, "Settings");
                run.StepUntil(() => answered, 30);

                Assert.True(answered);
                Assert.NotEqual(UserType.Facebook, ProfileController.Instance.Current.User.Type);
                Assert.Equal(coins, ProfileController.Instance.Current.Currency.GetCurrency("goldCoins").Value);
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
