using System;
using System.Collections.Generic;
using Assets.Scripts.Core.Interfaces;
using Assets.Scripts.EventNotificationSystem;
using BubbleBirds5.ServiceLocator;
using Assets.Scripts.TutorialSystem.Base;
using Assets.Scripts.TutorialSystem.EventMessage;
using BubbleBirds5.Controller;
using CalveVel.Helpers.Singleton;
using Game.Tests.Support;
using UnityEngine;
using Xunit;
using Storage = Assets.Scripts.StorageManager.StorageManager;

namespace Game.Tests.Tutorials
{
    // The data-driven tutorial system: the boot's GameController runs TutorialManager; its steps run on the map,
    // where their elements are made in the menu UI's tutorial panel (elsewhere a started tutorial waits in the
    // queue). The shipped FirstEventQuestTutorial_1 (started by its trigger once level 10 is done) has two steps,
    // each ended by a tap on the TapToContinueButton element.
    [Collection("Engine")]
    public class TutorialSystemTests : IHandleEventMessage<TutorialCompleteMessage>, IDisposable
    {
        const string Tutorial1 = "FirstEventQuestTutorial_1";
        const string Tutorial2 = "FirstEventQuestTutorial_2";

        readonly List<string> _completed = new List<string>();

        readonly List<GameRun> _runs = new List<GameRun>();
        string _folder;

        public void Dispose()
        {
            foreach (GameRun run in _runs)
                run.Kill();
            if (_runs.Count > 0)
                _runs[0].Delete();
        }

        [Fact]
        public void APassedTriggerLevelShowsTheTutorialOnTheMapOfTheNextLaunchUntilItsEnd()
        {
            GameRun run = OnTheMap();
            // Level 10 (the trigger's) done with 3 stars and level 11 open, in the saved profile.
            PermanentSingleton<ProfileController>.Instance.Current.GetProgress().Test_SetOpenLevels(10);
            PermanentSingleton<ProfileController>.Instance.SaveProfileLocally();
            run.Pause();
            run.Kill();

            // The trigger fires in the boot, before the map exists; the steps show on the map.
            run = Launch();
            Assert.Equal("(xHD) Menu", run.ActiveSceneName);
            Assert.Contains("A new event has started!", Panel(run.Screen()));
            Assert.Contains("DogAssistant(Clone)", Panel(run.Screen()));

            run.Click("TapToContinue");
            run.Step(2);
            Assert.DoesNotContain("A new event has started!", Panel(run.Screen()));
            Assert.Contains("Tap the event button to see your quests.", Panel(run.Screen()));

            run.Click("TapToContinue");
            run.Step(2);
            Assert.True(Manager.IsTutorialCompleted(Tutorial1));
            Assert.DoesNotContain("(Clone)", Panel(run.Screen()));
            run.Pause();
            run.Kill();

            run = Launch();
            Assert.True(Manager.IsTutorialCompleted(Tutorial1));
            Assert.DoesNotContain("(Clone)", Panel(run.Screen()));
        }

        [Fact]
        public void ATapBeforeTheStepWaitsForTapsIsNotCounted()
        {
            GameRun run = OnTheMap();
            EventNotificationSystem.Global.Post(this, new StartTutorialMessage(Tutorial1));

            // Step 1 still runs its 0.5 s Wait: its exit listener is not subscribed yet.
            run.Click("TapToContinue");
            run.Step(30);
            Assert.Equal(1, SavedStep());

            run.Click("TapToContinue");
            run.Click("TapToContinue");
            Assert.True(Manager.IsTutorialCompleted(Tutorial1));
        }

        [Fact]
        public void AStoppedTutorialResumesOnTheMapAtTheStepItReached()
        {
            GameRun run = OnTheMap();
            EventNotificationSystem.Global.Post(this, new StartTutorialMessage(Tutorial1));
            run.Step(30);
            run.Click("TapToContinue");
            Assert.Equal(2, SavedStep());
            run.Kill();

            // The next launch resumes at step 2, which makes the elements it needs: one tap from the end.
            run = Launch();
            Assert.Equal(ManagerState.InProgress, Manager.ManagerState);
            Assert.Contains("Tap the event button to see your quests.", Panel(run.Screen()));
            run.Click("TapToContinue");
            Assert.True(Manager.IsTutorialCompleted(Tutorial1));
        }

        [Fact]
        public void TutorialsStartedOnALevelWaitForTheMapAndRunOnce()
        {
            GameRun run = Launch();
            Assert.Equal("(xHD) Game", run.ActiveSceneName);
            EventNotificationSystem.Global.Post(this, new StartTutorialMessage(Tutorial1));
            EventNotificationSystem.Global.Post(this, new StartTutorialMessage(Tutorial2));
            EventNotificationSystem.Global.Post(this, new StartTutorialMessage(Tutorial2));
            EventNotificationSystem.Global.Post(this, new StartTutorialMessage(Tutorial1));
            Assert.NotEqual(ManagerState.InProgress, Manager.ManagerState);
            run.Pause();
            run.Kill();

            // On the map the first one runs; the second waits behind it for its taps.
            run = Launch();
            EventNotificationSystem.Global.Subscribe<TutorialCompleteMessage>(this);
            try
            {
                Assert.Contains("A new event has started!", Panel(run.Screen()));
                run.Click("TapToContinue");
                run.Step(2);
                Assert.Empty(_completed);
                Assert.False(Manager.IsTutorialCompleted(Tutorial2));

                run.Click("TapToContinue");
                Assert.True(Manager.IsTutorialCompleted(Tutorial1));
                Assert.True(Manager.IsTutorialCompleted(Tutorial2));
                _completed.Sort(StringComparer.Ordinal);
                Assert.Equal(new[] { Tutorial1, Tutorial2 }, _completed);
                Assert.Equal(ManagerState.Waiting, Manager.ManagerState);
            }
            finally
            {
                EventNotificationSystem.Global.Unsubscribe<TutorialCompleteMessage>(this);
            }
        }

        void IHandleEventMessage<TutorialCompleteMessage>.Handle(object sender, TutorialCompleteMessage eventMessage)
        {
            _completed.Add(eventMessage.TutorialName);
        }

        // The map of a second launch (the first goes to level 1).
        GameRun OnTheMap()
        {
            GameRun run = Launch();
            run.Pause();
            run.Kill();
            return Launch();
        }

        // A launch of the game on this test's profile: the first goes to level 1, the next ones to the map;
        // the boot's GameController holds the tutorial manager.
        GameRun Launch()
        {
            // The managers of earlier launches in this process, held weakly by the event hub, are let go.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            GameRun run = GameRun.Start(_folder);
            _runs.Add(run);
            if (_folder == null)
            {
                _folder = run.DataFolder;
                Assert.True(run.AnswerConsent(), "the GDPR panel did not show");
            }
            Assert.True(run.StepUntil(() => run.ActiveSceneName == "(xHD) Game" || run.ActiveSceneName == "(xHD) Menu", 30f), run.ActiveSceneName);
            run.Step(30);
            return run;
        }

        static ITutorialManager Manager
        {
            get { return ServiceLocator.Resolve<IGameController>().TutorialManager; }
        }

        // The tutorial panel's lines of the screen: the panel and the objects under it.
        static string Panel(string screen)
        {
            string[] lines = screen.Split('\n');
            int at = Array.FindIndex(lines, l => l.Trim() == "TutorialPanel");
            Assert.True(at >= 0, screen);
            int depth = lines[at].Length - lines[at].TrimStart().Length;
            var panel = new System.Text.StringBuilder(lines[at]);
            for (int i = at + 1; i < lines.Length && lines[i].Length - lines[i].TrimStart().Length > depth; i++)
                panel.Append('\n').Append(lines[i]);
            return panel.ToString();
        }

        static int SavedStep()
        {
            StorageState state = Storage.Tutorial.LoadStateFromFile();
            return state.TutorialState.Step;
        }
    }
}
