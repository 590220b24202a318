using BubbleBirds5.Controller.Map;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using Game.Tests.Support;
using Xunit;
using GameProfile = BubbleBirds5.Model.Profile.Profile;

namespace Game.Tests.Meta
{
    // The cards screen ("(xHD) CardsLocation": LocationManager over LocationDataBase's locations) as the map
    // opens it, a location chosen with two taps (the first centres its card, the second enters it).
    [Collection("Engine")]
    public class CardsLocationTests
    {
        const string Cards = "(xHD) CardsLocation";
        const string Menu = "(xHD) Menu";

        private static void TapTwice(GameRun run, string card)
        {
            run.Click("ScrollView/Grid/" + card + "/_cardLocationButton");
            run.Step(30);
            run.Click("ScrollView/Grid/" + card + "/_cardLocationButton");
            run.Step(30);
        }

        [Fact]
        public void TheReachedLocationIsChosenAndTheMapOpensOnItALockedOneStaysShut()
        {
            GameRun run = GameRun.Start();
            try
            {
                Assert.True(run.Boot(), run.ActiveSceneName);
                run.Stop();
                run = GameRun.Start(run.DataFolder);
                Assert.True(run.Boot(), run.ActiveSceneName);
                Assert.Equal(Menu, run.ActiveSceneName);

                // The map's location button (MapViewController) from level 1.
                PermanentSingleton<MapController>.Instance.SetCurrentLevelNumber(1);
                NavigationManager.Instance.Next(Cards);
                Assert.True(run.StepUntilScene(Cards, 20f), run.ActiveSceneName);
                run.Step(30);
                // Three cards: the current one golden, the two not reached locked.
                string screen = run.Screen();
                Assert.Contains("_goldenLocationNumber \"1\"", screen);
                Assert.Contains("_silverLocationNumber \"2\"", screen);
                Assert.Contains("_silverLocationNumber \"3\"", screen);

                TapTwice(run, "Desert");
                Assert.Equal(Cards, run.ActiveSceneName);

                TapTwice(run, "Forest");
                Assert.True(run.StepUntilScene(Menu, 20f), run.ActiveSceneName);
                Assert.Equal(0, GameProfile.CurrentPlanetId);
                Assert.Equal(-1, PermanentSingleton<MapController>.Instance.CurrentLevelNumber);
            }
            finally
            {
                run.Stop();
                run.Delete();
            }
        }
    }
}
