using Analytics.DataProvider;
using BubbleBirds5.BonusLocation.Logic;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Game;
using BubbleBirds5.GlobalEvents;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using CalveVel.Profile.Progress;
using Game.Tests.Support;
using Xunit;

namespace Game.Tests.Meta
{
    // The bonus location as the boot starts it (BonusLocationController from InitializeManager) and as the map's
    // transition opens it (CheckLocationInit, then "(xHD) BonusLocation" and BonusLocationInitializer's chain).
    [Collection("Engine")]
    public class BonusLocationTests
    {
        const string Bonus = "(xHD) BonusLocation";

        private static void Open(GameRun run)
        {
            // TransitionBonuseLocationManager's way in: the location's levels and progress first, then the scene.
            BonusLocationController.Instance.CheckLocationInit(() => NavigationManager.Instance.Next(Bonus));
            Assert.True(run.StepUntilScene(Bonus, 20f), run.ActiveSceneName);
        }

        private static double Coins()
        {
            return PermanentSingleton<ProfileController>.Instance.Current.Currency.GetCurrency("goldCoins").Value;
        }

        [Fact]
        public void TheBonusLocationOpensItsWonRoundsFlowersAreKeptAndTheFirstChestIsGiven()
        {
            GameRun run = GameRun.Start();
            try
            {
                Assert.True(run.Boot(), run.ActiveSceneName);
                run.Stop();
                run = GameRun.Start(run.DataFolder);
                Assert.True(run.Boot(), run.ActiveSceneName);
                var bonus = BonusLocationController.Instance;
                Assert.False(bonus.IsActive);

                // Level 12 (BonusLocationSettings' minimum) reached: the end of the next round opens the location.
                PermanentSingleton<ProfileController>.Instance.Current.GetProgress().AddLevelProgress(LevelProgress.Create("Level 12", 3, 1000));
                GEvents.Report(new GE_Game.EndRoundGame { isWin = true });
                Assert.True(bonus.IsActive);

                Open(run);
                Assert.True(run.StepUntil(() => run.Screen().Contains("_energyLabel \"5\""), 10f), run.Screen());

                // A won bonus round with ten flowers matched, as the bonus game's progress controller counts it.
                var round = new BonuseGameProgressController(bonus);
                round.OnStartNewRound();
                Assert.Equal(4, bonus.Energy.CurrentValue);
                for (int i = 0; i < 10; i++)
                    GEvents.Report(new GE_BonusLocation.BonusResourceMatchAnimStart());
                round.OnEndRound(new LevelResultData { Success = true });
                Assert.Equal(5, bonus.Energy.CurrentValue);
                Assert.Equal(10, bonus.Data.NumberCollectItems);
                Assert.Equal(1, bonus.LevelProgress.CurrentLevelIndex);
                Assert.True(bonus.Progress.IsRewardAvailable);

                // Back in the location the progress animates, then the chest window gives the first chest's coins.
                double coins = Coins();
                NavigationManager.Instance.Next(Bonus);
                Assert.True(run.StepUntil(() => bonus.Data.NumberCurrentChest == 1, 20f));
                Assert.Equal(coins + 100, Coins());
                Assert.False(bonus.Progress.IsRewardAvailable);
                run.Pause();
                run.Stop();

                // The next launch reads the location's state back.
                run = GameRun.Start(run.DataFolder);
                Assert.True(run.Boot(), run.ActiveSceneName);
                Assert.True(BonusLocationController.Instance.IsActive);
                Assert.Equal(10, BonusLocationController.Instance.Data.NumberCollectItems);
                Assert.Equal(1, BonusLocationController.Instance.Data.NumberCurrentChest);
            }
            finally
            {
                run.Stop();
                run.Delete();
            }
        }
    }
}
