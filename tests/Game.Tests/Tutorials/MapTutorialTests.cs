using System;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Map;
using CalveVel.Helpers.Singleton;
using Game.Tests.Support;
using UnityEngine;
using Xunit;

namespace Game.Tests.Tutorials
{
    // The map's tutorials in "(xHD) Menu", through the show queue on the second launch: first the cut scene
    // (FirstLoadingTutorial: boy and dog windows, stepping on by itself), then the level-button tutorial
    // (TutorialLightCurLevelBtn: the current level below 60 lifted above the dimmed back of
    // TutorialLightObjectMap, with its hint) until that level is tapped. Neither shows again.
    [Collection("Engine")]
    public class MapTutorialTests : IDisposable
    {
        GameRun _run;

        public void Dispose()
        {
            if (_run != null)
                _run.Delete();
        }

        [Fact]
        public void TheCutSceneRunsOnceAndTheCurrentLevelIsPointedAtUntilItIsTapped()
        {
            _run = GameRun.Start();
            Assert.True(_run.Boot());
            Assert.Equal("(xHD) Game", _run.ActiveSceneName);
            _run.Stop();

            _run = GameRun.Start(_run.DataFolder);
            Assert.True(_run.Boot());
            Assert.Equal("(xHD) Menu", _run.ActiveSceneName);
            Assert.True(_run.StepUntil(() => GameObject.Find("UIController/FirstLoadingTutorialView/Dog") != null, 30f));
            Assert.Contains("Woof!", _run.Screen());
            Assert.True(_run.StepUntil(() => GameObject.Find("TutorialLightCurLevelBtn/Hint") != null, 30f));
            Assert.True(ProfileController.Instance.Current.Tutorial.Contains("Tutorial_FirstLoading"));
            // The level is lifted out of the map into the light's panel while the hint shows.
            Assert.NotNull(GameObject.Find("TutorialLight/PanelLight/OffsetScale/Control_Point_01"));

            _run.Click("Control_Point_01/_levelButton");
            _run.Step(5);
            Assert.Null(GameObject.Find("TutorialLightCurLevelBtn/Hint"));
            Assert.Null(GameObject.Find("TutorialLight"));
            Assert.True(ProfileController.Instance.Current.Tutorial.Contains("TutorialMapStartLevelCompleted"));
            _run.Stop();

            _run = GameRun.Start(_run.DataFolder);
            Assert.True(_run.Boot());
            Assert.Equal("(xHD) Menu", _run.ActiveSceneName);
            Assert.True(_run.StepUntil(() => Singleton<MapViewController>.Instance.MapView.MapProgressView.Current != null, 30f));
            _run.Step(90);
            Assert.Null(GameObject.Find("UIController/FirstLoadingTutorialView"));
            Assert.Null(GameObject.Find("TutorialLightCurLevelBtn/Hint"));
            Assert.Null(GameObject.Find("TutorialLight"));
        }
    }
}
