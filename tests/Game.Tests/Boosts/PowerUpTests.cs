using System.Globalization;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.PowerUps;
using BubbleBirds5.Game;
using BubbleBirds5.Model.Game;
using BubbleBirds5.Model.Level;
using BubbleBirds5.Model.PowerUps;
using BubbleBirds5.View.Shop;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using CalveVel.Model.Currency;
using CalveVel.Model.Rewards;
using Game.Tests.Game;
using Game.Tests.Support;
using UnityEngine;
using Xunit;

namespace Game.Tests.Boosts
{
    // In-game power-ups: the bar's item with none left opens the buy popup, a buy button pays coins
    // through GamePurchasesManager and loads the bought power-up in the nest, and the shot then
    // removes what the power-up removes.
    [Collection("Engine")]
    public class PowerUpTests
    {
        internal static string Bird(string element, int row, int column, string color)
        {
            return "{ \"Element\": \"" + element + "\", \"ID\": \"T-" + row + "-" + column + "\", \"Center\": { \"X\": " + row + ", \"Y\": " + column + " }, \"Color\": \"" + color + "\" }";
        }

        internal static string LevelJson(int balls, string powerUps, string elements)
        {
            return "{ \"ID\": \"Level 1\", \"Type\": \"Normal\", \"Goal\": \"Cages\", \"Balls\": " + balls +
                ", \"Hard\": -1, \"Stars\": { \"1\": 10, \"2\": 20, \"3\": 30 }, \"PowerUps\": [ " + powerUps + " ], \"GameBoard\": { \"Elements\": [ " + elements + " ] } }";
        }

        // The first launch boots into level 1; the test's own level is then opened the way the map
        // opens one (the level made current, the game scene entered through the navigation), and
        // the level's tutorial popup is closed so the boosts apply and the board listens.
        internal static GameRun Play(string levelJson, int levelsPlayed = 1)
        {
            GameRun run = GameRun.Start();
            Assert.True(run.Boot(), run.ActiveSceneName);
            run.Step(30);
            // The bar unlocks a power-up once the last level played reaches its tutorial's level.
            for (int level = 2; level <= levelsPlayed; level++)
                PermanentSingleton<ProfileController>.Instance.Current.GetProgress().AddLevelProgress("Level " + level, 0, 0);
            PermanentSingleton<LevelController>.Instance.CurrentLevel = Level.Parse(levelJson);
            NavigationManager.Instance.Next("(xHD) Game");
            run.Step(5);
            Assert.True(run.StepUntil(() => GameBoardTable.Exist && GameBoardTable.Instance.GetRowsCount() > 0, 30));
            run.Step(60);
            run.Click("TutorialController/TutorialPopup/OkButton");
            Assert.True(run.StepUntil(() => GameEventManager.Instance.GameboardMouseDrag != null, 20));
            run.Step(30);
            return run;
        }

        internal static float Coins
        {
            get { return PermanentSingleton<ProfileController>.Instance.Current.Currency.GetCurrency("goldCoins").Value; }
        }

        internal static void GiveCoins(int value)
        {
            // A new profile holds the start coins; the tests count from none.
            PermanentSingleton<ProfileController>.Instance.Current.Currency.GetCurrency("goldCoins").Value = 0;
            GameCurrency coins = new GameCurrency("goldCoins");
            coins.Value = value;
            RewardApplier.Default.ApplyReward(CurrencyReward.Create(coins));
        }

        internal static int PowerUps(PowerUpType type)
        {
            return PermanentSingleton<ProfileController>.Instance.Current.PowerUps.GetPowerUpCount(type);
        }

        static bool Occupied(int row, int column)
        {
            return GameUtils.Instance.GetElementByCoordinates(new GameBoardPoint(row, column)) != null;
        }

        // Three birds of three colours side by side (a plain shot there matches nothing) and a cage
        // far off; the level offers the bomb.
        static string BombLevel()
        {
            return LevelJson(5, "{ \"Type\": \"Bomb\" }", string.Join(", ", Bird("ColorBird", 0, 3, "Red"), Bird("ColorBird", 0, 4, "Green"),
                Bird("ColorBird", 0, 5, "Pink"), Bird("BirdCage", 0, 10, "Blue")));
        }

        [Fact]
        public void ABombBoughtWithCoinsIsLoadedAndItsShotBlowsUpBirdsOfAnyColour()
        {
            using (GameRun run = Play(BombLevel()))
            {
                PermanentSingleton<ProfileController>.Instance.Current.PowerUps.SetPowerUpCount(PowerUpType.Bomb, 0);
                GiveCoins(100);
                float coins = Coins;

                // None left: the tap on the bar's bomb opens the buy popup; its first button buys one for 30.
                run.Click("PowerUpsController/PowerUpsView/Bomb");
                run.Step(30);
                Assert.True(PowerUpsController.Instance.PowerUpPopup.gameObject.activeInHierarchy);
                run.Click("PowerUpsController/PowerUpPopup/Buy1/_button");
                run.Step(60);

                Assert.Equal(coins - 30, Coins);
                Assert.Equal(1, PowerUps(PowerUpType.Bomb));
                Assert.Equal(BulletType.TypeBomb, GameNestController.Instance.GetBird(0).CurrentBulletType);
                int shots = ShotCounter.Instance.GetCounter();

                PlayLevelTests.Shoot(run, PlayLevelTests.CellX(1, 4), PlayLevelTests.Row1Y);

                // Red, green and pink around the bomb are gone, the bomb with them; the cage stays.
                Assert.False(Occupied(0, 3));
                Assert.False(Occupied(0, 4));
                Assert.False(Occupied(0, 5));
                Assert.True(Occupied(0, 10));
                Assert.Equal(1, GameBoardManager.Instance.GetBirdsCounter());
                // The bomb was spent from the profile; the extra shot it brought is used.
                Assert.Equal(0, PowerUps(PowerUpType.Bomb));
                Assert.Equal(shots - 1, ShotCounter.Instance.GetCounter());
            }
        }

        // The popup's buy with fewer coins than the price opens the coin shop instead, in the popup's
        // place: no coins are taken, no bomb is given and the nest keeps its bird.
        [Fact]
        public void ABombCostingMoreThanTheCoinsTakesAndGivesNothing()
        {
            using (GameRun run = Play(BombLevel()))
            {
                PermanentSingleton<ProfileController>.Instance.Current.PowerUps.SetPowerUpCount(PowerUpType.Bomb, 0);
                GiveCoins(29);
                BulletType loaded = GameNestController.Instance.GetBird(0).CurrentBulletType;
                int shots = ShotCounter.Instance.GetCounter();

                run.Click("PowerUpsController/PowerUpsView/Bomb");
                run.Step(30);
                run.Click("PowerUpsController/PowerUpPopup/Buy1/_button");
                run.Step(60);

                Assert.True(Singleton<UIController>.Instance.Get<ShopView>().IsShow);
                Assert.False(PowerUpsController.Instance.PowerUpPopup.gameObject.activeInHierarchy);
                Assert.Equal(29f, Coins);
                Assert.Equal(0, PowerUps(PowerUpType.Bomb));
                Assert.Equal(loaded, GameNestController.Instance.GetBird(0).CurrentBulletType);
                Assert.Equal(shots, ShotCounter.Instance.GetCounter());
            }
        }

        // Loads a power-up the way the bar does: one in the profile, then the tap on its item.
        static void LoadFromTheBar(GameRun run, PowerUpType type, BulletType bullet)
        {
            PermanentSingleton<ProfileController>.Instance.Current.PowerUps.SetPowerUpCount(type, 1);
            run.Step(5);
            run.Click("PowerUpsController/PowerUpsView/" + type);
            run.Step(30);
            Assert.Equal(bullet, GameNestController.Instance.GetBird(0).CurrentBulletType);
        }

        // The fire flies through the birds on its way to the ceiling and takes them all, whatever
        // their colours; the blue one hanging from them drops and the cage off the path stays.
        [Fact]
        public void AFireShotRemovesTheBirdsOnItsPath()
        {
            string level = LevelJson(5, "{ \"Type\": \"Fire\" }", string.Join(", ", Bird("ColorBird", 0, 4, "Red"), Bird("ColorBird", 1, 4, "Green"),
                Bird("ColorBird", 0, 5, "Pink"), Bird("ColorBird", 1, 3, "Blue"), Bird("BirdCage", 0, 10, "Blue")));
            using (GameRun run = Play(level, 6))
            {
                LoadFromTheBar(run, PowerUpType.Fire, BulletType.TypeFire);

                PlayLevelTests.Shoot(run, PlayLevelTests.CellX(1, 4), PlayLevelTests.Row1Y);

                Assert.False(Occupied(1, 4));
                Assert.False(Occupied(0, 4));
                Assert.False(Occupied(0, 5));
                Assert.False(Occupied(1, 3));
                Assert.True(Occupied(0, 10));
                Assert.Equal(1, GameBoardManager.Instance.GetBirdsCounter());
                Assert.Equal(0, PowerUps(PowerUpType.Fire));
            }
        }

        // The rainbow takes the colour of the birds it touches, red (the colour numbered 0) as
        // well as any other: the red pair goes with it, the green pair beside them stays.
        [Fact]
        public void ARainbowShotMatchesTheColourItTouches()
        {
            string level = LevelJson(5, "{ \"Type\": \"Rainbow\" }", string.Join(", ", Bird("ColorBird", 0, 3, "Red"), Bird("ColorBird", 0, 4, "Red"),
                Bird("ColorBird", 0, 5, "Green"), Bird("ColorBird", 0, 6, "Green"), Bird("BirdCage", 0, 10, "Blue")));
            using (GameRun run = Play(level, 6))
            {
                LoadFromTheBar(run, PowerUpType.Rainbow, BulletType.TypeRainbow);

                PlayLevelTests.Shoot(run, PlayLevelTests.CellX(1, 3), PlayLevelTests.Row1Y);

                Assert.False(Occupied(0, 3));
                Assert.False(Occupied(0, 4));
                Assert.False(Occupied(1, 3));
                Assert.True(Occupied(0, 5));
                Assert.True(Occupied(0, 6));
                Assert.Equal(3, GameBoardManager.Instance.GetBirdsCounter());
            }
        }
    }
}
