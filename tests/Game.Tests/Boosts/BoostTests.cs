using System.Collections.Generic;
using System.Reflection;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Game;
using BubbleBirds5.Game;
using BubbleBirds5.Model.Boosts;
using BubbleBirds5.Model.PowerUps;
using CalveVel.Helpers.Singleton;
using Game.Tests.Support;
using Xunit;

namespace Game.Tests.Boosts
{
    // Pre-level boosts: when the level's start popup closes, GameViewController spends the chosen
    // boosts from the profile and BoostApplier.ApplyBoosts applies them (extra moves on the shot
    // counter, the combo's bomb and rainbow into the profile with the bomb loaded in the nest).
    [Collection("Engine")]
    public class BoostTests
    {
        static int Boosts(GameBoostType type)
        {
            return PermanentSingleton<ProfileController>.Instance.Current.Boosts.GetBoostCount(type);
        }

        [Fact]
        public void BoostsChosenForLevelOneAreSpentAndAppliedWhenItStarts()
        {
            GameRun run = GameRun.Start();
            try
            {
                Assert.True(run.Boot(), run.ActiveSceneName);
                Assert.True(run.StepUntil(() => run.Screen().Contains("OkButton"), 20));
                int extraMoves = Boosts(GameBoostType.ExtraMoves);
                int combos = Boosts(GameBoostType.ComboPowerUps);
                int bombs = PowerUpTests.PowerUps(PowerUpType.Bomb);
                int rainbows = PowerUpTests.PowerUps(PowerUpType.Rainbow);
                int shots = ShotCounter.Instance.GetCounter();
                // The load-out's choice (this version of the code has no link from the map's
                // BoostsView to the game scene: the test sets the list GameViewController applies).
                typeof(GameViewController).GetField("_boosts", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(GameViewController.Instance,
                    new List<Boost> { new Boost(GameBoostType.ExtraMoves), new Boost(GameBoostType.ComboPowerUps) });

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
