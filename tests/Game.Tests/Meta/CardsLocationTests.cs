using System.IO;
using BubbleBirds5.Controller.Map;
using BubbleBirds5.View.Map.Controls;
using CalveVel.Helpers.Singleton;
using Game.Tests.Support;
using UnityEngine;
using Xunit;
using GameProfile = BubbleBirds5.Model.Profile.Profile;

namespace Game.Tests.Meta
{
    // The cards screen ("(xHD) CardsLocation": LocationManager over LocationDataBase's locations) as the map's
    // space button opens it (MapViewController: content pack 1 checked, then the scene), a location chosen with
    // two taps (the first centres its card, the second enters it) and the map built again on its levels.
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

        private static LevelControl LevelButton(int number)
        {
            GameObject button = GameObject.Find("Control_Point_0" + number);
            Assert.Equal(number.ToString(), button.transform.Find("Number").GetComponent<UILabel>().text);
            return button.GetComponent<LevelControl>();
        }

        private static bool MapBuilt()
        {
            return Singleton<MapViewController>.Exist && Singleton<MapViewController>.Instance.MapView.MapProgressView.Current != null;
        }

        [Fact]
        public void TheSpaceButtonOpensTheCardsTheReachedLocationOpensOnItsLevelsALockedOneStaysShut()
        {
            // The device already holds content pack 1 (the space screen's files and location 2), as after its download.
            string data = Path.Combine(Path.GetTempPath(), "gamerun-" + Path.GetRandomFileName());
            string files = Path.Combine(data, "player", "Data");
            Directory.CreateDirectory(Path.Combine(files, "Audio"));
            foreach (string name in new[] { "Audio/Space", "(xhd) spacematerial", "Audio/ST_location_2", "(xhd) background 2", "(xhd) location_2" })
                File.WriteAllBytes(Path.Combine(files, name), new byte[0]);
            for (int level = 21; level <= 40; level++)
                File.WriteAllText(Path.Combine(files, "Level " + level + ".json"), string.Empty);

            GameRun run = GameRun.Start(data);
            try
            {
                Assert.True(run.Boot(), run.ActiveSceneName);
                run.Stop();
                run = GameRun.Start(data);
                Assert.True(run.Boot(), run.ActiveSceneName);
                Assert.Equal(Menu, run.ActiveSceneName);
                Assert.True(run.StepUntil(MapBuilt, 30f));

                run.Click("UIController/MapMenuView/SpaceButton");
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
                Assert.True(run.StepUntil(MapBuilt, 30f));
                Assert.Equal(0, GameProfile.CurrentPlanetId);
                Assert.Equal(-1, PermanentSingleton<MapController>.Instance.CurrentLevelNumber);
                // The forest's level buttons: level 1 open and current, the next ones shut.
                Assert.True(LevelButton(1).Enabled);
                Assert.True(LevelButton(1).Active);
                Assert.False(LevelButton(2).Enabled);
                Assert.False(LevelButton(3).Enabled);
            }
            finally
            {
                run.Stop();
                run.Delete();
            }
        }
    }
}
