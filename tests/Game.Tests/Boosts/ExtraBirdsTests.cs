using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Game;
using BubbleBirds5.Game;
using BubbleBirds5.Model.PowerUps;
using BubbleBirds5.View.Shop;
using CalveVel.Helpers.Singleton;
using Game.Tests.Game;
using Game.Tests.Support;
using Xunit;

namespace Game.Tests.Boosts
{
    // Out of shots with the level not won: GameBoardManager.DisplayContinuePopup opens the extra
    // birds popup (ExtraBirdsController.Show with the "extraBirds" game purchase); buying pays its
    // coins and ContinuePopupCallback adds the shots.
    [Collection("Engine")]
    public class ExtraBirdsTests
    {
        // One shot, a lone red bird to shoot at and a cage far off, so the round is not won.
        static string OneShotLevel()
        {
            return PowerUpTests.LevelJson(1, "", string.Join(", ", PowerUpTests.Bird("ColorBird", 0, 4, "Red"), PowerUpTests.Bird("BirdCage", 0, 10, "Blue")));
        }

        static GameRun OutOfShots(int coins)
        {
            GameRun run = PowerUpTests.Play(OneShotLevel());
            PowerUpTests.GiveCoins(coins);
            PlayLevelTests.Shoot(run, PlayLevelTests.CellX(1, 4), PlayLevelTests.Row1Y);
            Assert.Equal(0, ShotCounter.Instance.GetCounter());
            Assert.True(run.StepUntil(() => ExtraBirdsController.Instance.View.gameObject.activeInHierarchy, 10), run.Screen());
            return run;
        }

        [Fact]
        public void OutOfShotsFiveMoreAreBoughtWithCoinsAndThePaymentIsKept()
        {
            GameRun run = OutOfShots(100);
            string folder = run.DataFolder;
            try
            {
                run.Click("UIController/ExtraBirdsView/StateNormal/_buyButton");
                run.Step(60);

                Assert.Equal(40f, PowerUpTests.Coins);
                Assert.Equal(5, ShotCounter.Instance.GetCounter());
                Assert.False(ExtraBirdsController.Instance.View.gameObject.activeInHierarchy);

                // The next launch (the map) has the coins left after the purchase.
                run.Pause();
                run.Kill();
                GameRun next = GameRun.Start(folder);
                try
                {
                    Assert.True(next.StepUntilScene("(xHD) Menu", 30f), next.ActiveSceneName);
                    Assert.Equal(40f, PowerUpTests.Coins);
                }
                finally
                {
                    next.Stop();
                }
            }
            finally
            {
                run.Delete();
            }
        }

        // Too few coins: the coin shop opens in the popup's place, nothing is taken and no shot is
        // added; closing the shop brings the popup back.
        [Fact]
        public void ExtraBirdsCostingMoreThanTheCoinsTakeAndGiveNothing()
        {
            using (GameRun run = OutOfShots(59))
            {
                run.Click("UIController/ExtraBirdsView/StateNormal/_buyButton");
                run.Step(60);

                Assert.True(Singleton<UIController>.Instance.Get<ShopView>().IsShow);
                Assert.False(ExtraBirdsController.Instance.View.gameObject.activeInHierarchy);
                Assert.Equal(59f, PowerUpTests.Coins);
                Assert.Equal(0, ShotCounter.Instance.GetCounter());

                run.Click("UIController/ShopView/_closeButton");
                Assert.True(run.StepUntil(() => ExtraBirdsController.Instance.View.gameObject.activeInHierarchy, 10));
            }
        }
    }
}
