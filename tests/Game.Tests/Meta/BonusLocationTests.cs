using System.Linq;
using BubbleBirds5.BonusLocation.Logic;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Model.Game;
using BubbleBirds5.View.Game;
using BubbleBirds5.View.Win;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using CalveVel.Profile.Progress;
using Game.Tests.Shop;
using Game.Tests.Support;
using UnityEngine;
using Xunit;

namespace Game.Tests.Meta
{
    // The bonus location opened by the map's button (TransitionBonuseLocationManager: content pack 2
    // fetched from the server, CheckLocationInit, then "(xHD) BonusLocation" and
    // BonusLocationInitializer's chain), a bonus level started with the location's play button (its
    // birds turned into flowers) and played in "(xHD) Game", where GameViewController reports the
    // round to BonuseGameProgressController.
    [Collection("Engine")]
    public class BonusLocationTests
    {
        const string Bonus = "(xHD) BonusLocation";

        // The location's minimum level (12, BonusLocationSettings.json) reached: the end of the next
        // round opens the location.
        static void ReachLocation()
        {
            PermanentSingleton<ProfileController>.Instance.Current.GetProgress().AddLevelProgress(LevelProgress.Create("Level 12", 3, 1000));
            GEvents.Report(new GE_Game.EndRoundGame { isWin = true });
            Assert.True(BonusLocationController.Instance.IsActive);
        }

        // TransitionBonuseLocationManager's way in once the location's content is there.
        static void Open(GameRun run)
        {
            BonusLocationController.Instance.CheckLocationInit(() => NavigationManager.Instance.Next(Bonus));
            Assert.True(run.StepUntilScene(Bonus, 20f), run.ActiveSceneName);
            Assert.True(run.StepUntil(() => run.Screen().Contains("_energyLabel \"5\""), 10f), run.Screen());
        }

        static double Coins()
        {
            return PermanentSingleton<ProfileController>.Instance.Current.Currency.GetCurrency("goldCoins").Value;
        }

        [Fact]
        public void TheMapOpensTheLocationABonusLevelIsWonAndItsProgressAndChestAreKept()
        {
            GameRun run = ShopTests.BootToMap();
            try
            {
                ReachLocation();
                var bonus = BonusLocationController.Instance;
                // The map's button fetches the location's content pack (2) from the server, then opens it.
                run.Step(5);
                run.Click("TransitionBonuseLocationManager/BonusLocationButton");
                Assert.True(run.StepUntilScene(Bonus, 30f), run.ActiveSceneName);
                Assert.True(run.StepUntil(() => run.Screen().Contains("_energyLabel \"5\""), 10f), run.Screen());
                Assert.Equal(0, bonus.LevelProgress.CurrentLevelIndex);

                // The location's play button opens its current level in the game scene, with its birds
                // turned into flowers; the round costs one energy.
                run.Click("BonusViewController/PlayButton");
                Assert.True(run.StepUntilScene("(xHD) Game", 30f), run.ActiveSceneName);
                Assert.True(run.StepUntil(() => bonus.Energy.CurrentValue == 4, 20f));
                int flowers = PermanentSingleton<LevelController>.Instance.CurrentLevel.Board.GetElements().OfType<Flower>().Count();
                Assert.Equal(bonus.LevelProgress.CurrentLevel.NumberFlower, flowers);

                // Ten flowers matched besides the board's own (the event the flower pieces send; the debug
                // win matches the flower only when it sits in the top row), then the round won.
                for (int i = 0; i < 10; i++)
                    GEvents.Report(new GE_BonusLocation.BonusResourceMatchAnimStart());
                run.Key(KeyCode.Space);
                Assert.True(run.StepUntil(() => Singleton<UIController>.Instance.Get<ResultView>().Showed, 30f));
                Assert.Equal(5, bonus.Energy.CurrentValue);
                int collected = bonus.Data.NumberCollectItems;
                Assert.InRange(collected, 10, 10 + flowers);
                Assert.Equal(1, bonus.LevelProgress.CurrentLevelIndex);
                Assert.True(bonus.Progress.IsRewardAvailable);

                // Back in the location the progress animates, then the chest window gives the first chest's coins.
                double coins = Coins();
                run.Click("UIController/ResultView/CloseButton");
                Assert.True(run.StepUntilScene(Bonus, 30f), run.ActiveSceneName);
                Assert.True(run.StepUntil(() => bonus.Data.NumberCurrentChest == 1, 20f));
                Assert.Equal(coins + 100, Coins());
                Assert.False(bonus.Progress.IsRewardAvailable);
                // The chest's reward is announced; when the announcement ends the location stores the new chest's progress.
                Assert.True(run.StepUntil(() => GameObject.Find(ChallengeCollectionTests.Announcement) != null, 5f), run.Screen());
                Assert.Equal("+100", ChallengeCollectionTests.Announced("Add"));
                Assert.True(run.StepUntil(() => GameObject.Find(ChallengeCollectionTests.Announcement) == null, 10f), run.Screen());
                Assert.Equal(bonus.Progress.GetProgressByChest(0), bonus.Progress.SavedChestProgress[0]);
                run.Pause();
                run.Stop();

                // The next launch reads the location's state back.
                run = GameRun.Start(run.DataFolder);
                Assert.True(run.Boot(), run.ActiveSceneName);
                bonus = BonusLocationController.Instance;
                Assert.True(bonus.IsActive);
                Assert.Equal(collected, bonus.Data.NumberCollectItems);
                Assert.Equal(1, bonus.Data.NumberCurrentChest);
                Assert.Equal(1, bonus.Data.IndexLastCompleteLevel);
            }
            finally
            {
                run.Stop();
                run.Delete();
            }
        }

        // Below level 12 a round's end does not open the location. With the location open
        // but no bonus energy left, the location's play button offers the refill instead of a level.
        [Fact]
        public void ALockedLocationOnlyShowsItsNewsAndNoEnergyOffersTheRefill()
        {
            GameRun run = ShopTests.BootToMap();
            try
            {
                GEvents.Report(new GE_Game.EndRoundGame { isWin = true });
                Assert.False(BonusLocationController.Instance.IsActive);
                Assert.Equal("(xHD) Menu", run.ActiveSceneName);

                ReachLocation();
                Open(run);
                BonusLocationController.Instance.Energy.RemoveEnergy(5);
                run.Click("BonusViewController/PlayButton");
                run.Step(30);
                Assert.True(RefillEnergyController.Instance.RefillEnergyView.gameObject.activeInHierarchy);
                Assert.Equal(Bonus, run.ActiveSceneName);
            }
            finally
            {
                run.Stop();
                run.Delete();
            }
        }
    }
}
