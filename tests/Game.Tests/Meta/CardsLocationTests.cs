using System.IO;
using BubbleBirds5.Controller.Map;
using BubbleBirds5.View.Map.Controls;
using CalveVel.Application;
using CalveVel.Helpers.Singleton;
using Game.Tests.Shop;
using Game.Tests.Support;
using UnityEngine;
using Xunit;
using GameProfile = BubbleBirds5.Model.Profile.Profile;

namespace Game.Tests.Meta
{
    // The cards screen ("(xHD) CardsLocation": LocationManager over LocationDataBase's locations) as the map's
    // space button opens it (MapViewController: content pack 1 fetched from the server, then the scene), a
    // location chosen with two taps (the first centres its card, the second enters it) and the map built again
    // on its levels.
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
            GameRun run = ShopTests.BootToMap();
            try
            {
                Assert.True(run.StepUntil(MapBuilt, 30f));

                // The space button fetches content pack 1 (the space screen's files) from the server, then opens the cards.
                string material = ApplicationInfo.PathForDocumentsFile() + "(xhd) spacematerial";
                Assert.False(File.Exists(material));
                run.Click("UIController/MapMenuView/SpaceButton");
                Assert.True(run.StepUntilScene(Cards, 30f), run.ActiveSceneName);
                Assert.True(File.Exists(material));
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
