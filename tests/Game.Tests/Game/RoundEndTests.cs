using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.TriggerSystems.EventMessage;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Game;
using BubbleBirds5.Game;
using BubbleBirds5.View.Helpers;
using BubbleBirds5.View.PlayerLeaderboard;
using BubbleBirds5.View.Win;
using CalveVel.Helpers.Singleton;
using CalveVel.Profile.Progress;
using Game.Tests.Support;
using UnityEngine;
using Xunit;

namespace Game.Tests.Game
{
    // The end of a round of level 1, opened by the first launch's boot: a win shows the win window and
    // the result with the level's leaderboard, keeps the stars and opens level 2 on the map; running
    // out of shots offers the continue popup and a refusal loses; the pause menu, the back key and
    // GameEventManager's keys (Space wins, LeftCtrl takes five shots, R restarts, Q quits) act in the
    // level.
    [Collection("Engine")]
    public class RoundEndTests
    {
        // CompletedLevelTrigger's message, as the quests' triggers receive it.
        sealed class ProgressListener : IHandleEventMessage<LevelProgressChangeMessage>
        {
            public LevelProgressChangeMessage Last;

            public void Handle(object sender, LevelProgressChangeMessage eventMessage)
            {
                Last = eventMessage;
            }
        }

        static GameRun BootToLevelOne()
        {
            return PlayLevelTests.BootToLevelOne();
        }

        static void Shoot(GameRun run, int column)
        {
            PlayLevelTests.Shoot(run, PlayLevelTests.CellX(1, column), PlayLevelTests.Row1Y);
        }

        static ILevelProgress Progress(string levelId)
        {
            return PermanentSingleton<ProfileController>.Instance.Current.GetProgress().GetLevelProgress(levelId);
        }

        [Fact]
        public void AWonLevelShowsTheResultKeepsTheStarsAndOpensTheNextLevelOnTheMap()
        {
            GameRun run = BootToLevelOne();
            try
            {
                ProgressListener listener = new ProgressListener();
                EventNotificationSystem.Global.Subscribe<LevelProgressChangeMessage>(listener);

                run.Key(KeyCode.Space);
                WinGameWindow win = Singleton<UIController>.Instance.Get<WinGameWindow>();
                Assert.True(run.StepUntil(() => win.IsShow, 10));
                Assert.True(run.StepUntil(() => Result().Showed, 20));
                Assert.False(win.IsShow);
                Assert.True(Singleton<UIController>.Instance.Get<LeaderboardView>().IsShow);
                // Its avatars have their default material: no exception is logged (nor the log uploaded).
                Assert.DoesNotContain(run.Log, l => l.StartsWith("[Exception]"));

                Assert.True(Progress("Level 1").Stars > 0);
                Assert.True(Progress("Level 1").Points > 0);
                // The level's leaderboard under the result holds the round's points.
                Assert.Equal(Progress("Level 1").Points.ToString("### ##0"), GameObject.Find("UIController/LeaderboardView/Panel/Scores/Player1/Scores").GetComponent<UILabel>().text);
                Assert.NotNull(Progress("Level 2"));
                Assert.Equal("Level 2", PermanentSingleton<ProfileController>.Instance.Current.GetMapProgress().Last.MapElementID);
                Assert.Equal("Level 2", listener.Last.LevelID);

                run.Click("UIController/ResultView/CloseButton");
                Assert.True(run.StepUntilScene("(xHD) Menu", 30));
            }
            finally
            {
                run.Delete();
            }
        }

        static BubbleBirds5.View.Game.ResultView Result()
        {
            return Singleton<UIController>.Instance.Get<BubbleBirds5.View.Game.ResultView>();
        }

        // LeftCtrl leaves three of the 23 shots; after the last one the continue popup asks, and its
        // close button loses the round: the result counts an attempt and keeps no stars.
        [Fact]
        public void OutOfShotsOffersToContinueAndARefusalLoses()
        {
            GameRun run = BootToLevelOne();
            try
            {
                // Without the coins for five more shots the buy tutorial does not take the close button.
                PermanentSingleton<ProfileController>.Instance.Current.Currency.GetCurrency("goldCoins").Value = 0;
                for (int i = 0; i < 4; i++)
                    run.Key(KeyCode.LeftControl);
                Assert.Equal(3, ShotCounter.Instance.GetCounter());
                for (int column = 2; column < 5; column++)
                    Shoot(run, column);
                Assert.Equal(0, ShotCounter.Instance.GetCounter());

                Assert.True(run.StepUntil(() => Singleton<ExtraBirdsController>.Instance.View.gameObject.activeInHierarchy, 20));
                Assert.False(Result().Showed);
                run.Click("UIController/ExtraBirdsView/StateNormal/_closeButton");
                Assert.True(run.StepUntil(() => Result().Showed, 20));

                Assert.Equal(0, Progress("Level 1").Stars);
                Assert.Equal(1, Progress("Level 1").Attemps);
                Assert.Null(Progress("Level 2"));
            }
            finally
            {
                run.Delete();
            }
        }

        // The pause button's menu quits through the exit question and the lost round's result; the
        // back key asks the same question; Q leaves at once.
        [Fact]
        public void PauseQuitAndTheBackKeyReturnToTheMap()
        {
            GameRun run = BootToLevelOne();
            try
            {
                run.Key(KeyCode.Escape);
                Assert.True(run.StepUntil(() => PauseViewController.Instance.GameExitView.Showed, 5));
                run.Click("PauseViewController/_gameExitView/_noButton");
                Assert.True(run.StepUntil(() => !PauseViewController.Instance.GameExitView.Showed, 5));

                run.Click("GameViewController/GameView/GameTopView/_settingsButton");
                Assert.True(run.StepUntil(() => PauseViewController.Instance.PauseView.Showed, 5));
                run.Click("PauseViewController/_pauseView/_quitButton");
                Assert.True(run.StepUntil(() => PauseViewController.Instance.GameExitView.Showed, 5));
                run.Click("PauseViewController/_gameExitView/_yesButton");
                Assert.True(run.StepUntil(() => Result().Showed, 20));
                run.Click("UIController/ResultView/CloseButton");
                Assert.True(run.StepUntilScene("(xHD) Menu", 30));
            }
            finally
            {
                run.Delete();
            }

            run = BootToLevelOne();
            try
            {
                run.Key(KeyCode.Q);
                Assert.True(run.StepUntilScene("(xHD) Menu", 10));
            }
            finally
            {
                run.Delete();
            }
        }

        // The pause menu's free boost button asks whether to watch an ad for the +3 birds.
        [Fact]
        public void ThePauseMenusFreeBoostButtonOffersTheAd()
        {
            GameRun run = BootToLevelOne();
            try
            {
                run.Click("GameViewController/GameView/GameTopView/_settingsButton");
                Assert.True(run.StepUntil(() => PauseViewController.Instance.PauseView.Showed, 5));
                run.Click("PauseViewController/_pauseView/_freeBoostButton");
                Assert.True(run.StepUntil(() => Singleton<MessageBox>.Instance.IsShow, 5));
            }
            finally
            {
                run.Delete();
            }
        }

        // A plain message shown right after an on-top one was answered stays up until it is answered itself.
        [Fact]
        public void AMessageShownRightAfterAnOnTopOneWasAnsweredStaysUp()
        {
            GameRun run = BootToLevelOne();
            try
            {
                MessageBox.Show("First", MessageBox.ShowType.onTop);
                run.Click("_messageBoxView/_okButton");
                bool answered = false;
                MessageBox.Show("Second", (result, tag) => answered = true);
                run.Step(30);
                Assert.True(Singleton<MessageBox>.Instance.IsShow);
                Assert.False(answered);
            }
            finally
            {
                run.Delete();
            }
        }

        // R opens the level's load-out again; its play button starts the level anew with all its shots.
        [Fact]
        public void RestartPlaysTheLevelAgainWithAllItsShots()
        {
            GameRun run = BootToLevelOne();
            try
            {
                Shoot(run, 4);
                Assert.Equal(22, ShotCounter.Instance.GetCounter());

                run.Key(KeyCode.R);
                run.Step(60);
                run.Click("GameViewController/_loadOutView/_playButton");
                Assert.True(run.StepUntil(() => ShotCounter.Instance.GetCounter() == 23, 20));
                Assert.Equal(18, GameBoardManager.Instance.GetBirdsCounter());
                Assert.Equal("(xHD) Game", run.ActiveSceneName);
            }
            finally
            {
                run.Delete();
            }
        }

        // Extra shots (a medic bird's, ShotCounter.ApplyExtraBirds) still being counted in when the level
        // starts anew: the new round's extra shots are counted in.
        [Fact]
        public void ExtraShotsAreAddedAfterARestartThatCutEarlierOnesShort()
        {
            GameRun run = BootToLevelOne();
            try
            {
                run.Key(KeyCode.R);
                run.Step(60);
                ShotCounter.Instance.ApplyExtraBirds(3, false);
                run.Click("GameViewController/_loadOutView/_playButton");
                Assert.True(run.StepUntil(() => ShotCounter.Instance.GetCounter() == 23, 20));

                ShotCounter.Instance.ApplyExtraBirds(2, false);
                Assert.True(run.StepUntil(() => ShotCounter.Instance.GetCounter() == 25, 5), "shots " + ShotCounter.Instance.GetCounter());
            }
            finally
            {
                run.Delete();
            }
        }
    }
}
