using System;
using System.IO;
using BubbleBirds5.Controller;
using BubbleBirds5.Game.Tutorial;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Model.Level;
using CalveVel.Helpers.Singleton;
using CalveVel.Tutorial;
using Game.Tests.Support;
using UnityEngine;
using Xunit;

namespace Game.Tests.Tutorials
{
    // The tutorials of "(xHD) Game" on level 1: the level popup (TutorialController -> TutorialPopup with the
    // Resources "Tutorial/" prefab) and the aim hint (GameTutorialController -> TutorialAimOnLevel with the
    // Resources "GameTutorialUI/AimOnLevel" window), on the
    // first launch of a new profile, which the boot takes to level 1.
    [Collection("Engine")]
    public class LevelTutorialTests : IDisposable
    {
        GameRun _run;
        Level _level;

        public void Dispose()
        {
            if (_run != null)
                _run.Delete();
        }

        [Fact]
        public void TheFirstLevelsPopupShowsOnceAtTheStartAndIsNotShownAgainOnceConfirmed()
        {
            OpenLevelOne();
            TutorialController tutorial = Singleton<TutorialController>.Instance;
            string screen = _run.Screen();
            Assert.Equal(1, Count(screen, "TutorialMatch(Clone)"));
            Assert.Contains("three birds of one colour", screen);

            int closed = 0;
            tutorial.ClosePopUp += () => closed++;
            _run.Click("OkButton");
            _run.Step(5);
            Assert.False(tutorial.Popup.gameObject.activeInHierarchy);
            Assert.Equal(1, closed);
            Assert.True(ProfileController.Instance.Current.Tutorial.Contains("level match"));

            // With the settings' "once" mode the next start of level 1 shows nothing and goes on at once.
            ProfileController.Instance.Current.Settings.SetPlayerSettings("tutorial", TutorialShowType.Once.ToString());
            Assert.False(tutorial.WillShown(_level));
            Assert.False(tutorial.SetCurrentLevel(_level));
            Assert.Equal(2, closed);
            Assert.DoesNotContain("TutorialMatch(Clone)", _run.Screen());
        }

        [Fact]
        public void InAlwaysModeALevelWithoutAStripShowsNoPopup()
        {
            OpenLevelOne();
            TutorialController tutorial = Singleton<TutorialController>.Instance;
            ProfileController.Instance.Current.Tutorial.AddStrip("level match");

            // The default mode shows a confirmed strip again; a level with no strip never shows one.
            Assert.True(tutorial.WillShown(_level));
            Level noStrip = Level.Parse(File.ReadAllText(Path.Combine(GameRun.Root, "src", "Resources", "JSON", "Level 1.json")));
            noStrip.ID = "Level 7";
            Assert.False(tutorial.WillShown(noStrip));
        }

        [Fact]
        public void TheAimHintShowsOnTheThirdShotAndEndsWhenTheBirdIsLaunched()
        {
            OpenLevelOne();
            TutorialAimOnLevel aim = Singleton<GameTutorialController>.Instance.GetTutorial<TutorialAimOnLevel>();
            Assert.True(aim.IsStarted);

            Shot();
            Shot();
            Assert.False(aim.IsShow);
            Shot();
            Assert.True(aim.IsShow);
            Assert.Contains("Touch and hold the screen to aim", _run.Screen());

            // The player touches the screen: the sight shows, then the bird leaves and the hint is done.
            GEvents.Report(new GE_Game.SightChangeVisiable { isVisiable = true });
            _run.Step(10);
            Assert.True(aim.IsShow);
            GEvents.Report(new GE_Game.LaunchBird());
            Assert.False(aim.IsShow);
            Assert.True(aim.IsComplete);
            Shot();
            Assert.False(aim.IsShow);
        }

        static int Count(string text, string part)
        {
            int count = 0;
            for (int at = text.IndexOf(part, StringComparison.Ordinal); at >= 0; at = text.IndexOf(part, at + 1, StringComparison.Ordinal))
                count++;
            return count;
        }

        // A finished shot, as the board reports it.
        void Shot()
        {
            GEvents.Report(GE_Game.EndShoot.Create(false));
            _run.Step(2);
        }

        // The first launch of a new profile: the boot takes the player to level 1.
        void OpenLevelOne()
        {
            _run = GameRun.Start();
            Assert.True(_run.AnswerConsent(), "the GDPR panel did not show");
            Assert.True(_run.StepUntilScene("(xHD) Game", 30f), _run.ActiveSceneName);
            Assert.True(_run.StepUntil(() => Singleton<GameTutorialController>.Exist, 10f));
            _run.Step(30);
            _level = PermanentSingleton<LevelController>.Instance.CurrentLevel;
            Assert.Equal("Level 1", _level.ID);
        }
    }
}
