using System.Globalization;
using BubbleBirds5.Controller;
using BubbleBirds5.Game;
using BubbleBirds5.Model.Level;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using Game.Tests.Support;
using UnityEngine;
using Xunit;

namespace Game.Tests.Game
{
    // Playing a level in "(xHD) Game": the scene's initializer chain builds the board from the current
    // level, the player aims and shoots with press/move/release, and the game's own chain classes
    // remove matches, drop hanging birds, count score and shots and end the round.
    [Collection("Engine")]
    public class PlayLevelTests
    {
        // The board's cells in world units (GameUtils with the scene's cameras): even rows start at
        // x -535.5, odd rows half a cell to the right, 102 apart; row 0 at y 886, row 1 at 797.7.
        internal const float Row1Y = 797.7f;

        internal static float CellX(int row, int column)
        {
            return -535.5f + (row % 2 == 0 ? 0f : 51f) + 102f * column;
        }

        // The first launch's boot opens level 1; its tutorial popup waits for its OK, then the boosts
        // apply and the sight listens to the board.
        internal static GameRun BootToLevelOne()
        {
            GameRun run = GameRun.Start();
            Assert.True(run.Boot());
            Assert.Equal("(xHD) Game", run.ActiveSceneName);
            run.Step(90);
            run.Click("TutorialController/TutorialPopup/OkButton");
            Assert.True(run.StepUntil(() => GameEventManager.Instance.GameboardMouseDrag != null, 20));
            run.Step(30);
            return run;
        }

        // A board of the test's own: the way InitializeManager opens a level (the profile loaded, the
        // level made current, the game scene opened through the navigation, the Init scene's loading
        // screen hidden), with the test's level in place of the boot's.
        static GameRun PlayLevel(string levelJson)
        {
            GameRun run = GameRun.Start();
            run.Step(120);
            PermanentSingleton<ProfileController>.Instance.LoadMainProfile(null);
            run.Step(30);
            PermanentSingleton<LevelController>.Instance.CurrentLevel = Level.Parse(levelJson);
            NavigationManager.Instance.Next("(xHD) Game");
            Assert.True(run.StepUntil(() => GameBoardTable.Exist && GameBoardTable.Instance.GetRowsCount() > 0, 30));
            PermanentSingleton<LoadingController>.Instance.Hide("InitializeManager", "LoadNextScene");
            run.Step(60);
            run.Click("TutorialController/TutorialPopup/OkButton");
            Assert.True(run.StepUntil(() => GameEventManager.Instance.GameboardMouseDrag != null, 20));
            run.Step(30);
            return run;
        }

        // A press, a move and a release at a world point (the sight runs from the nest through it), as
        // the player's commands send them in screen pixels (the screen camera shows 1280 x 2276 world
        // units on the 720 x 1280 screen).
        internal static void Shoot(GameRun run, float x, float y)
        {
            string px = ((x / 1280f + 0.5f) * Screen.width).ToString(CultureInfo.InvariantCulture);
            string py = ((y / 2276f + 0.5f) * Screen.height).ToString(CultureInfo.InvariantCulture);
            run.Command("press " + px + " " + py);
            run.Step(3);
            run.Command("move " + px + " " + py);
            run.Step(3);
            run.Command("release " + px + " " + py);
            run.Step(240);
        }

        static void Tap(GameRun run, Vector3 world)
        {
            string px = ((world.x / 1280f + 0.5f) * Screen.width).ToString(CultureInfo.InvariantCulture);
            string py = ((world.y / 2276f + 0.5f) * Screen.height).ToString(CultureInfo.InvariantCulture);
            run.Command("press " + px + " " + py);
            run.Step(2);
            run.Command("release " + px + " " + py);
        }

        static string LevelJson(int balls, string elements)
        {
            return "{ \"ID\": \"Level 1\", \"Type\": \"Normal\", \"Goal\": \"Cages\", \"Balls\": " + balls +
                ", \"Hard\": -1, \"Stars\": { \"1\": 10, \"2\": 20, \"3\": 30 }, \"PowerUps\": [], \"GameBoard\": { \"Elements\": [ " + elements + " ] } }";
        }

        static string Bird(string element, int row, int column, string color)
        {
            return "{ \"Element\": \"" + element + "\", \"ID\": \"T-" + row + "-" + column + "\", \"Center\": { \"X\": " + row + ", \"Y\": " + column + " }, \"Color\": \"" + color + "\" }";
        }

        [Fact]
        public void LevelOneBuildsItsBoardAndAShotFliesToIt()
        {
            using (GameRun run = BootToLevelOne())
            {

                Assert.Equal(2, GameBoardTable.Instance.GetRowsCount());
                Assert.Equal(18, GameBoardManager.Instance.GetBirdsCounter());
                Assert.Equal(23, ShotCounter.Instance.GetCounter());

                // Straight up between the birds of row 1: the bird lands on the board or takes a match.
                Shoot(run, 0f, 700f);
                Assert.Equal(22, ShotCounter.Instance.GetCounter());
                Assert.NotEqual(18, GameBoardManager.Instance.GetBirdsCounter());
            }
        }

        static bool Occupied(int row, int column)
        {
            return GameUtils.Instance.GetElementByCoordinates(new BubbleBirds5.Model.Game.GameBoardPoint(row, column)) != null;
        }

        // Two mirrored groups, so whichever colour the nest deals first has its pair: red pair (0,2)
        // (0,3) with a blue bird hanging from both at (1,2); blue pair (0,7) (0,8) with a red one at
        // (1,7); a cage far off keeps the round going.
        [Fact]
        public void AShotAtAPairRemovesThreeAndTheBirdHangingFromThemDrops()
        {
            string level = LevelJson(5, string.Join(", ", Bird("ColorBird", 0, 2, "Red"), Bird("ColorBird", 0, 3, "Red"),
                Bird("ColorBird", 1, 2, "Blue"), Bird("ColorBird", 0, 7, "Blue"), Bird("ColorBird", 0, 8, "Blue"), Bird("ColorBird", 1, 7, "Red"),
                Bird("BirdCage", 0, 10, "Blue")));
            using (GameRun run = PlayLevel(level))
            {
                Assert.Equal(7, GameBoardManager.Instance.GetBirdsCounter());
                // A tap on the nest swaps its two birds (they differ), so the blue one is shot.
                if (GameNestController.Instance.GetBird(0).CurrentBulletType != BulletType.Blue)
                {
                    Tap(run, GameNestController.Instance.GetBirdPosition(0));
                    run.Step(60);
                }
                Assert.Equal(BulletType.Blue, GameNestController.Instance.GetBird(0).CurrentBulletType);

                // Up to the free cell (1, 6) beside the pair; the cage stays out of reach.
                Shoot(run, CellX(1, 6), Row1Y);
                // 7 + the shot bird - the three matched - the one left hanging
                Assert.Equal(4, GameBoardManager.Instance.GetBirdsCounter());
                Assert.False(Occupied(0, 7));
                Assert.False(Occupied(0, 8));
                Assert.False(Occupied(1, 7));
                Assert.True(Occupied(0, 2));
                Assert.True(Occupied(1, 2));
                Assert.True(ScoreManager.Instance.CurrentScore > 0);
                Assert.Equal(4, ShotCounter.Instance.GetCounter());
            }
        }

        // A tap on the nest's first bird swaps the two birds and shoots nothing: the sight shows only
        // for a point above the nest's top.
        [Fact]
        public void ATapOnTheNestSwapsItsBirdsAndShootsNothing()
        {
            string level = LevelJson(5, string.Join(", ", Bird("BirdCage", 0, 0, "Red"), Bird("ColorBird", 0, 6, "Blue")));
            using (GameRun run = PlayLevel(level))
            {
                BulletType first = GameNestController.Instance.GetBird(0).CurrentBulletType;
                BulletType second = GameNestController.Instance.GetBird(1).CurrentBulletType;
                Assert.NotEqual(first, second);

                Tap(run, GameNestController.Instance.GetBirdPosition(0));
                run.Step(60);

                Assert.Equal(second, GameNestController.Instance.GetBird(0).CurrentBulletType);
                Assert.Equal(first, GameNestController.Instance.GetBird(1).CurrentBulletType);
                Assert.Equal(5, ShotCounter.Instance.GetCounter());
                Assert.Equal(2, GameBoardManager.Instance.GetBirdsCounter());
            }
        }

        [Fact]
        public void AShotThatMakesOnlyTwoOfAColourRemovesNothing()
        {
            string level = LevelJson(5, string.Join(", ", Bird("BirdCage", 0, 0, "Red"), Bird("ColorBird", 0, 6, "Red")));
            using (GameRun run = PlayLevel(level))
            {

                Shoot(run, CellX(1, 6), Row1Y);

                Assert.Equal(3, GameBoardManager.Instance.GetBirdsCounter());
                Assert.True(Occupied(0, 6));
                Assert.True(Occupied(1, 6) || Occupied(1, 5));
                Assert.Equal(0, ScoreManager.Instance.CurrentScore);
                Assert.Equal(4, ShotCounter.Instance.GetCounter());
            }
        }

        // Only the bird the level gives a cloud is covered by one: the others show their sprites.
        [Fact]
        public void OnlyTheBirdWithACloudModifierIsCovered()
        {
            string cloudy = "{ \"Element\": \"ColorBird\", \"ID\": \"T-0-6\", \"Center\": { \"X\": 0, \"Y\": 6 }, \"Modificator\": [ { \"ModType\": \"Cloud\" } ], \"Color\": \"Red\" }";
            string level = LevelJson(5, string.Join(", ", Bird("BirdCage", 0, 0, "Red"), Bird("ColorBird", 0, 4, "Blue"), cloudy));
            using (GameRun run = PlayLevel(level))
            {
                GameElementAnimated plain = (GameElementAnimated)GameUtils.Instance.GetElementByCoordinates(new BubbleBirds5.Model.Game.GameBoardPoint(0, 4));
                GameElementAnimated covered = (GameElementAnimated)GameUtils.Instance.GetElementByCoordinates(new BubbleBirds5.Model.Game.GameBoardPoint(0, 6));
                Assert.True(plain.SpriteContainer.activeSelf);
                Assert.False(covered.SpriteContainer.activeSelf);
            }
        }

        // Two effects of a kind at once: the busy pool grows, so both play and both call back.
        [Fact]
        public void TwoEffectsOfAKindAtOnceBothCallBack()
        {
            string level = LevelJson(5, string.Join(", ", Bird("BirdCage", 0, 0, "Red"), Bird("ColorBird", 0, 6, "Red")));
            using (GameRun run = PlayLevel(level))
            {
                int calledBack = 0;
                BulletEffectManager.Instance.PlayAnimation(BulletEffectManager.AnimationType.Simple, Vector2.zero, () => calledBack++);
                BulletEffectManager.Instance.PlayAnimation(BulletEffectManager.AnimationType.Simple, Vector2.zero, () => calledBack++);
                run.Step(120);
                Assert.Equal(2, calledBack);
            }
        }

        // A colour the board does not hold, removed once, stays at zero: a bird of it added later counts.
        [Fact]
        public void AColourRemovedAtZeroCountsAgainWhenABirdOfItIsAdded()
        {
            string level = LevelJson(5, string.Join(", ", Bird("BirdCage", 0, 0, "Red"), Bird("ColorBird", 0, 6, "Red")));
            using (GameRun run = PlayLevel(level))
            {
                GameUtils.Instance.SetAvailableColor(BubbleBirds5.Model.Game.Birds.Color.Green, -1);
                GameUtils.Instance.SetAvailableColor(BubbleBirds5.Model.Game.Birds.Color.Green, 1);
                Assert.True(GameUtils.Instance.IsColorAvailable(BubbleBirds5.Model.Game.Birds.Color.Green));
            }
        }

        // A board with no cage left to free is won by the first shot that clears it: the result is
        // shown and the level's stars and points are kept in the profile's progress.
        [Fact]
        public void ClearingTheBoardWinsAndSavesTheStars()
        {
            string level = LevelJson(5, string.Join(", ", Bird("ColorBird", 0, 4, "Red"), Bird("ColorBird", 0, 5, "Red")));
            using (GameRun run = PlayLevel(level))
            {

                Shoot(run, CellX(1, 4), Row1Y);
                run.Step(300);

                Assert.Equal(0, GameBoardManager.Instance.GetBirdsCounter());
                CalveVel.Profile.Progress.ILevelProgress progress = PermanentSingleton<ProfileController>.Instance.Current.GetProgress().GetLevelProgress("Level 1");
                Assert.NotNull(progress);
                Assert.True(progress.Stars > 0);
                Assert.True(progress.Points > 0);
            }
        }
    }
}
