using BubbleBirds5.Controller;
using BubbleBirds5.Game;
using BubbleBirds5.Model.Boosts;
using BubbleBirds5.Model.PowerUps;
using CalveVel.Helpers.Singleton;
using Game.Tests.Shop;
using Game.Tests.Support;
using Xunit;

namespace Game.Tests.Boosts
{
    // Pre-level boosts: the map's load-out shows the boosts the level offers (Levels.json) with the
    // profile's counts, a tap selects one, Play carries the choice to the game scene, and when the
    // level's start popup closes GameViewController spends the chosen boosts from the profile and
    // BoostApplier.ApplyBoosts applies them (extra moves on the shot counter, the combo's bomb and
    // rainbow into the profile with the bomb loaded in the nest).
    [Collection("Engine")]
    public class BoostTests
    {
        const string Items = "UIController/LoadOutView/BoostsView/";

        static int Boosts(GameBoostType type)
        {
            return PermanentSingleton<ProfileController>.Instance.Current.Boosts.GetBoostCount(type);
        }

        // A second launch opens the map; the tap on level 2 opens its load-out.
        static GameRun LoadOutOfLevelTwo()
        {
            GameRun run = ShopTests.BootToMap();
            run.Step(30);
            run.Click("Control_Point_02/_levelButton");
            run.Step(10);
            return run;
        }

        [Fact]
        public void BoostsChosenInTheMapsLoadOutAreSpentAndAppliedWhenTheLevelStarts()
        {
            GameRun run = LoadOutOfLevelTwo();
            try
            {
                run.Click(Items + "ExtraMoves/_boostSprite");
                run.Click(Items + "ComboPowerUps/_boostSprite");
                run.Step(2);
                run.Click("UIController/LoadOutView/_playButton");
                Assert.True(run.StepUntilScene("(xHD) Game", 30f), run.ActiveSceneName);
                Assert.True(run.StepUntil(() => run.Screen().Contains("OkButton"), 20));
                int extraMoves = Boosts(GameBoostType.ExtraMoves);
                int combos = Boosts(GameBoostType.ComboPowerUps);
                int bombs = PowerUpTests.PowerUps(PowerUpType.Bomb);
                int rainbows = PowerUpTests.PowerUps(PowerUpType.Rainbow);
                int shots = ShotCounter.Instance.GetCounter();

                run.Click("TutorialController/TutorialPopup/OkButton");
                run.Step(240);

                Assert.Equal(extraMoves - 1, Boosts(GameBoostType.ExtraMoves));
                Assert.Equal(combos - 1, Boosts(GameBoostType.ComboPowerUps));
                Assert.Equal(rainbows + 1, PowerUpTests.PowerUps(PowerUpType.Rainbow));
                Assert.Equal(bombs + 1, PowerUpTests.PowerUps(PowerUpType.Bomb));
                Assert.Equal(BulletType.TypeBomb, GameNestController.Instance.GetBird(0).CurrentBulletType);
                // Eight extra moves, and the shot the loaded bomb brings.
                Assert.Equal(shots + BoostConsts.ExtraMovesCount + 1, ShotCounter.Instance.GetCounter());
            }
            finally
            {
                run.Delete();
            }
        }
    }
}
