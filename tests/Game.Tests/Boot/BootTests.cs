using System.IO;
using BubbleBirds5.Controller;
using BubbleBirds5.Energy.Logic;
using CalveVel.Helpers.Singleton;
using CalveVel.Model.Currency;
using CalveVel.Model.Rewards;
using CodeStage.AntiCheat.ObscuredTypes;
using Game.Tests.Support;
using Xunit;

namespace Game.Tests.Boot
{
    // The boot from the Start scene, as the player runs it: Init's chain to level 1 on the first launch,
    // to the map on the next, with the profile and the GDPR answer kept between launches.
    [Collection("Engine")]
    public class BootTests
    {
        const string Init = "(xHD) Init";
        const string Game = "(xHD) Game";
        const string Menu = "(xHD) Menu";

        [Fact]
        public void TheFirstLaunchBootsIntoLevelOne()
        {
            GameRun run = GameRun.Start();
            try
            {
                Assert.True(run.AnswerConsent(), "the GDPR panel did not show");
                Assert.True(run.StepUntilScene(Game, 30f), run.ActiveSceneName);
                Assert.Equal("Level 1", PermanentSingleton<LevelController>.Instance.CurrentLevel.ID);
                // A fresh install keeps its version and gets no update gift.
                Assert.Equal(BundleConsts.BUNDLE_VERSION, ObscuredPrefs.GetString("CurrentGameVersion", string.Empty));
                Assert.False(ObscuredPrefs.HasKey("UpdatingGift"));
                // Level 1 was started from the boot and took one energy of five.
                Assert.Equal(4, PermanentSingleton<EnergyController>.Instance.Energy);
                // The new profile holds the start coins (A/B count_coins_onStartGame).
                Assert.Equal(200, ProfileController.Instance.Current.Currency.GetCurrency("goldCoins").Value);
                // The Init scene's bootstrapper starts its initializer: a plain launch prints no exception.
                Assert.DoesNotContain(run.Log, l => l.StartsWith("[Exception]"));
            }
            finally
            {
                run.Delete();
            }
        }

        [Fact]
        public void TheProfileSavedOnPauseIsTheMapsOnTheNextLaunch()
        {
            GameRun first = GameRun.Start();
            string folder = first.DataFolder;
            try
            {
                Assert.True(first.AnswerConsent(), "the GDPR panel did not show");
                Assert.True(first.StepUntilScene(Game, 30f), first.ActiveSceneName);
                GameCurrency reward = new GameCurrency("goldCoins");
                reward.Value = 150;
                RewardApplier.Default.ApplyReward(CurrencyReward.Create(reward));
                first.Pause();
                first.Kill();

                GameRun second = GameRun.Start(folder);
                try
                {
                    Assert.True(second.StepUntilScene(Menu, 30f), second.ActiveSceneName);
                    // The map's top bar: the start coins and those given in the last run ("### ##0"), the energy level 1 took.
                    Assert.True(second.StepUntil(() => second.Screen().Contains("_currencyLabdel \" 350\""), 10f), second.Screen());
                    Assert.Contains("_energyLabel \"4\"", second.Screen());
                    // The map's and the leaderboard's avatars have their default material: no exception either.
                    Assert.DoesNotContain(second.Log, l => l.StartsWith("[Exception]"));
                }
                finally
                {
                    second.Stop();
                }
            }
            finally
            {
                first.Delete();
            }
        }

        [Fact]
        public void GdprConsentIsAskedOnceAndKept()
        {
            GameRun first = GameRun.Start();
            string folder = first.DataFolder;
            try
            {
                Assert.True(first.StepUntil(() => first.ConsentAsked, 10f));
                first.Step(90);
                Assert.Equal(Init, first.ActiveSceneName);
                first.Click("YesButton");
                Assert.True(first.StepUntilScene(Game, 30f), first.ActiveSceneName);
                Assert.False(first.ConsentAsked);
                Assert.Contains("\"test-device\": \"approved\"", File.ReadAllText(Path.Combine(first.ServerFolder, "gdpr.json")));
                first.Stop();

                GameRun second = GameRun.Start(folder);
                try
                {
                    Assert.True(second.StepUntil(() => second.ConsentAsked || second.ActiveSceneName == Menu, 30f), second.ActiveSceneName);
                    Assert.Equal(Menu, second.ActiveSceneName);
                }
                finally
                {
                    second.Stop();
                }
            }
            finally
            {
                first.Delete();
            }
        }

        [Fact]
        public void ALaunchAfterAnUpdateMarksTheUpdateGift()
        {
            GameRun first = GameRun.Start();
            string folder = first.DataFolder;
            try
            {
                Assert.True(first.AnswerConsent(), "the GDPR panel did not show");
                Assert.True(first.StepUntilScene(Game, 30f), first.ActiveSceneName);
                // The installed build was an older one.
                ObscuredPrefs.SetString("CurrentGameVersion", "0.9.0");
                first.Stop();

                GameRun second = GameRun.Start(folder);
                try
                {
                    Assert.True(second.StepUntilScene(Menu, 30f), second.ActiveSceneName);
                    Assert.Equal(BundleConsts.BUNDLE_VERSION, ObscuredPrefs.GetString("CurrentGameVersion", string.Empty));
                    Assert.Equal(1, ObscuredPrefs.GetInt("UpdatingGift", 0));
                }
                finally
                {
                    second.Stop();
                }
            }
            finally
            {
                first.Delete();
            }
        }

        [Fact]
        public void WithoutTheServerTheFirstLaunchStillReachesLevelOne()
        {
            GameRun run = GameRun.Start(withServer: false);
            try
            {
                Assert.True(run.StepUntil(() => run.ConsentAsked || run.ActiveSceneName == Game, 60f), run.ActiveSceneName);
                Assert.Equal(Game, run.ActiveSceneName);
            }
            finally
            {
                run.Delete();
            }
        }
    }
}
