using System;
using System.IO;
using Assets.Scripts.Chests;
using Assets.Scripts.Chests.StaticData;
using Assets.Scripts.Core.Controllers;
using Assets.Scripts.Core.Interfaces;
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.EventNotificationSystem.EventMessage;
using Assets.Scripts.QuestSystem;
using Assets.Scripts.QuestSystem.EventMessage;
using Assets.Scripts.TriggerSystems.EventMessage;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.Model.PowerUps;
using BubbleBirds5.ServiceLocator;
using QuestSystem.EventMessage;
using CalveVel.Helpers.Singleton;
using UnityEngine;
using Xunit;
using BirdColor = BubbleBirds5.Model.Game.Birds.Color;

namespace Game.Tests.Meta
{
    // The quest, chest and trigger systems as InitializeManager builds them (GameController.Create().Init()),
    // driven by the messages the game posts: the level's progress, the birds a shot removes, the pause.
    [Collection("Engine")]
    public class QuestChestTests : IDisposable
    {
        private readonly string _data = Path.Combine(Path.GetTempPath(), "meta-quest-" + Path.GetRandomFileName());

        public QuestChestTests()
        {
            global::Game.Tests.Support.GameRun.ResetGame();
            EngineSettings.ResourcesFolder = Path.Combine(global::Game.Tests.Support.GameRun.Root, "src", "Resources");
            EngineSettings.DataFolder = _data;
        }

        public void Dispose()
        {
            try { Directory.Delete(_data, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }

        private static IGameController Boot()
        {
            IGameController controller = GameController.Create();
            controller.Init();
            return controller;
        }

        private static void Post<T>(T message)
        {
            EventNotificationSystem.Global.Post(null, message);
        }

        private static void Birds(BirdColor color, int count)
        {
            // One message a bird, as GameBoardManager posts them.
            for (int i = 0; i < count; i++)
                Post(new CollectBirdEventMessage(color, 1));
        }

        private static int Rubies()
        {
            // RewardApplyController keeps the quest currency in this pref; without a profile controller the
            // quest reward applier keeps it under "Rubies".
            return PlayerPrefs.GetInt("Quest_Rubies", 0) + PlayerPrefs.GetInt("Rubies", 0);
        }

        private static void Quit(IGameController controller)
        {
            Post(new ApplicationExitMessage());
        }

        [Fact]
        public void ALevelStartsTheQuestItsBirdsFinishItAndTheRubiesReadyAChestKeptOverTheNextStart()
        {
            var game = Boot();
            Assert.Null(game.QuestManager.QuestController);

            // Level 11 won (the message GameViewController posts when a level is won, which the quest trigger listens to): the quest starts.
            Post(new LevelProgressChangeMessage(11, "Level 11", 3, 1500));
            var quest = game.QuestManager.QuestController;
            Assert.Equal("FirstEventQuest", quest.Name);
            var chain = quest.CurrentChainQuest;

            Birds(BirdColor.Red, 29);
            for (int i = 0; i < 5; i++)
                Post(new CollectElectroBirdEventMessage(1));
            Assert.False(chain.IsReadyToApplyQuestReward);
            Birds(BirdColor.Blue, 3);
            Birds(BirdColor.Red, 1);
            Assert.True(chain.IsReadyToApplyQuestReward);

            // The quest window's "get reward" (GameController.ApplyQuestChainRewardHandler).
            game.QuestManager.QuestController.CurrentChainQuest.ApplyReward();
            Assert.Equal(5, Rubies());
            Assert.Equal(QuestStates.Closed, chain.ChainState.Value);
            Assert.NotSame(chain, quest.CurrentChainQuest);

            Birds(BirdColor.Blue, 40);
            quest.CurrentChainQuest.ApplyReward();
            Assert.Equal(15, Rubies());
            Assert.True(game.QuestManager.IsQuestCompleted("FirstEventQuest"));

            // 15 rubies meet the first chest's condition (10), not the second's (30).
            var first = game.ChestManager.GetChestController("EventChest_1");
            Assert.Equal(ChestState.ReadyToOpen, first.State.Value);
            Assert.Equal(ChestState.Closed, game.ChestManager.GetChestController("EventChest_2").State.Value);
            Assert.Equal("EventChest_1", game.QuestChestKeeper.ChestInformerList[0].ID);

            Post(new ApplicationPauseMessage(true));
            Quit(game);

            // The next start reads the saved states back.
            var next = Boot();
            Assert.True(next.QuestManager.IsQuestCompleted("FirstEventQuest"));
            var again = next.ChestManager.GetChestController("EventChest_1");
            Assert.Equal(ChestState.ReadyToOpen, again.State.Value);
            Assert.Equal(10, again.ChestOpenCondition.CurrentProgress.Value);
            Assert.Equal(15, next.ChestManager.GetChestController("EventChest_2").ChestOpenCondition.CurrentProgress.Value);
            Assert.Equal(new[] { "EventChest_1", "EventChest_2" }, next.QuestChestKeeper.ChestInformerList.ConvertAll(c => c.ID));

            // The reward window's "open" (GameController.OpenChest); claiming it (ApplyReward) needs the loaded profile.
            again.OpenChest();
            Assert.Equal(ChestState.ReadyToApplyReward, again.State.Value);
            again.OpenChest();
            Assert.Equal(ChestState.ReadyToApplyReward, again.State.Value);
            // A later ruby change leaves the opened chest as it is.
            Post(new RubyChangeEventMessage(16, 1));
            Assert.Equal(ChestState.ReadyToApplyReward, again.State.Value);
            Quit(next);
        }

        [Fact]
        public void AChainWhoseRewardWasTakenGivesNoSecondRewardAfterTheNextStart()
        {
            var game = Boot();
            Post(new LevelProgressChangeMessage(11, "Level 11", 3, 1500));
            var chain = game.QuestManager.QuestController.CurrentChainQuest;
            Birds(BirdColor.Red, 30);
            for (int i = 0; i < 5; i++)
                Post(new CollectElectroBirdEventMessage(1));
            Birds(BirdColor.Blue, 3);
            chain.ApplyReward();
            Assert.Equal(5, Rubies());
            Post(new ApplicationPauseMessage(true));
            Quit(game);

            // The next start restores the first chain as closed: its reward is not ready again.
            var next = Boot();
            var restored = next.QuestManager.QuestController.ChainQuests[0];
            Assert.Equal(QuestStates.Closed, restored.ChainState.Value);
            restored.ApplyReward();
            Assert.Equal(5, Rubies());
            Quit(next);
        }

        // The second launch opens the map; level 11 won there starts the quest by its trigger. The event's
        // tutorial (two taps) and the map's level-button tutorial (tapping level 1) come first in the queue.
        private static IGameController MapWithQuest(global::Game.Tests.Support.GameRun run)
        {
            Assert.True(run.Boot());
            Assert.Equal("(xHD) Menu", run.ActiveSceneName);
            run.Step(60);
            var game = ServiceLocator.Resolve<IGameController>();
            Post(new LevelProgressChangeMessage(11, "Level 11", 3, 1500));
            Assert.Equal("FirstEventQuest", game.QuestManager.QuestController.Name);
            for (int i = 0; i < 2; i++)
            {
                Assert.True(run.StepUntil(() => GameObject.Find("TapToContinue") != null, 10f));
                run.Click("TapToContinue");
                run.Step(30);
            }
            Assert.True(run.StepUntil(() => GameObject.Find("TutorialLightCurLevelBtn/Hint") != null, 30f));
            run.Click("Control_Point_01/_levelButton");
            return game;
        }

        private static void CloseQuestWindow(global::Game.Tests.Support.GameRun run)
        {
            Assert.True(run.StepUntil(() => GameObject.Find("UIController/QuestWindowView") != null, 10f));
            run.Step(2);
            run.Click("UIController/QuestWindowView/CloseButton");
            Assert.True(run.StepUntil(() => GameObject.Find("UIController/QuestWindowView") == null, 10f));
        }

        [Fact]
        public void OnTheMapTheQuestWindowsLeadFromTheTasksToTheChestWhoseRewardReachesTheProfile()
        {
            global::Game.Tests.Support.GameRun run = global::Game.Tests.Support.GameRun.Start();
            try
            {
                Assert.True(run.Boot(), run.ActiveSceneName);
                run.Stop();
                run = global::Game.Tests.Support.GameRun.Start(run.DataFolder);
                var game = MapWithQuest(run);
                Assert.DoesNotContain(run.Log, line => line.Contains("MapView can't find"));
                var profile = PermanentSingleton<ProfileController>.Instance.Current;
                double coins = profile.Currency.GetCurrency("goldCoins").Value;
                int bombs = profile.PowerUps.GetPowerUpCount(PowerUpType.Bomb);

                // The news window, then the quest window with the first chain's text and tasks, each with its Show button.
                Assert.True(run.StepUntil(() => GameObject.Find("UIController/QuestNewsWindow") != null, 10f));
                run.Click("UIController/QuestNewsWindow/OkButton");
                Assert.True(run.StepUntil(() => GameObject.Find("UIController/QuestWindowView") != null, 10f));
                Assert.Equal(2, GameObject.Find("UIController/QuestWindowView/Grid").transform.childCount);
                Assert.Equal("Rescue the birds and win a prize.", GameObject.Find("UIController/QuestWindowView/Description").GetComponent<UILabel>().text);
                Assert.Equal("Collect red birds\n0/30", GameObject.Find("UIController/QuestWindowView/Grid").transform.GetChild(0).Find("Description").GetComponent<UILabel>().text);

                // The first row's Show hides the window and marks the red birds (LevelScheme of Levels.json: two on
                // each shipped board) on each level's button.
                run.Step(2);
                run.Click("UIController/QuestWindowView/Grid/QuestObjectivesItem(Clone)/ShowButton");
                Assert.True(run.StepUntil(() => GameObject.Find("UIController/QuestWindowView") == null, 10f));
                for (int level = 1; level <= 3; level++)
                {
                    var hint = GameObject.Find("Control_Point_0" + level + "/LeftHint");
                    Assert.NotNull(hint);
                    Assert.Equal("red_icon", hint.transform.Find("Slot1/Sprite").GetComponent<UISprite>().spriteName);
                    Assert.False(hint.transform.Find("Slot2").gameObject.activeSelf);
                }

                // Each chain's birds collected, the next map load shows the window again and pulses the quest
                // icon, which gives the chain's rubies; 15 of them ready the first chest (10).
                Birds(BirdColor.Red, 30);
                for (int i = 0; i < 5; i++)
                    Post(new CollectElectroBirdEventMessage(1));
                Post(new CheckEventStateMessage());
                CloseQuestWindow(run);
                Assert.True(run.StepUntil(() => Rubies() == 5, 10f));
                // The rubies' announcement ends and the quest window opens on the next chain.
                CloseQuestWindow(run);
                Birds(BirdColor.Blue, 40);
                Post(new CheckEventStateMessage());
                CloseQuestWindow(run);
                Assert.True(run.StepUntil(() => Rubies() == 15, 10f));

                // The chest leaves the map and its reward window opens: taps show the chest, open it, show
                // the rewards and claim them.
                var chest = game.ChestManager.GetChestController("EventChest_1");
                Assert.True(run.StepUntil(() => GameObject.Find("UIController/ChestRewardWindow") != null, 10f));
                run.Click("UIController/ChestRewardWindow/FullscreenButton");
                Assert.Equal(ChestState.ReadyToApplyReward, chest.State.Value);
                run.Click("UIController/ChestRewardWindow/FullscreenButton");
                run.Click("UIController/ChestRewardWindow/ClaimButton");
                run.Step(10);

                Assert.Equal(ChestState.Done, chest.State.Value);
                Assert.Equal(coins + 100, profile.Currency.GetCurrency("goldCoins").Value);
                Assert.Equal(bombs + 1, profile.PowerUps.GetPowerUpCount(PowerUpType.Bomb));
            }
            finally
            {
                run.Stop();
                run.Delete();
            }
        }

        // A copy of the data whose quest starts at level 1 and whose chains want 3 birds each.
        private string QuestAtLevelOne()
        {
            string copy = global::Game.Tests.Support.GameRun.CopyResources(_data);
            string trigger = Path.Combine(copy, "TriggerStaticData", "FirstEventQuestTrigger.json");
            File.WriteAllText(trigger, File.ReadAllText(trigger).Replace("\"Level\": 10", "\"Level\": 1"));
            string quest = Path.Combine(copy, "QuestStaticData", "FirstEventQuest.json");
            File.WriteAllText(quest, System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(quest), "\"TargetCount\": [0-9]+", "\"TargetCount\": 3"));
            return copy;
        }

        // Level 1 won starts the quest; back on the map the first chain's birds are collected and its rubies are
        // announced on their way to the chest. The announcement's end posts the chain's reward message, and the
        // quest window opens on the second chain.
        [Fact]
        public void WhenAChainsRewardAnnouncementEndsTheQuestWindowOpensOnTheNextChain()
        {
            global::Game.Tests.Support.GameRun run = global::Game.Tests.Support.GameRun.Start(resourcesFolder: QuestAtLevelOne());
            try
            {
                Assert.True(run.Boot(), run.ActiveSceneName);
                run.Step(90);
                run.Key(KeyCode.Space);
                Assert.True(run.StepUntil(() => GameObject.Find("UIController/ResultView/CloseButton") != null, 30f), run.Screen());
                run.Click("UIController/ResultView/CloseButton");
                Assert.True(run.StepUntilScene("(xHD) Menu", 30f), run.ActiveSceneName);
                var game = ServiceLocator.Resolve<IGameController>();
                Assert.Equal("FirstEventQuest", game.QuestManager.QuestController.Name);

                // The level hint holds the window queue until the current level is tapped; the quest window follows.
                Assert.True(run.StepUntil(() => GameObject.Find("TutorialLightCurLevelBtn/Hint") != null, 30f), run.Screen());
                run.Click("Control_Point_02/_levelButton");
                CloseQuestWindow(run);
                Assert.True(run.StepUntil(() => GameObject.Find("UIController/QuestNewsWindow") != null, 10f), run.Screen());
                run.Click("UIController/QuestNewsWindow/OkButton");
                Birds(BirdColor.Red, 3);
                for (int i = 0; i < 3; i++)
                    Post(new CollectElectroBirdEventMessage(1));
                Post(new CheckEventStateMessage());
                CloseQuestWindow(run);

                Assert.True(run.StepUntil(() => GameObject.Find(ChallengeCollectionTests.Announcement) != null, 10f), run.Screen());
                Assert.Equal("Reward", ChallengeCollectionTests.Announced("Title"));
                Assert.Equal("+5", ChallengeCollectionTests.Announced("Add"));
                Assert.Equal(5, Rubies());
                Assert.True(run.StepUntil(() => GameObject.Find("UIController/QuestWindowView") != null, 20f), run.Screen());
                Assert.Equal("10", GameObject.Find("UIController/QuestWindowView/Reward").GetComponent<UILabel>().text);
            }
            finally
            {
                run.Delete();
            }
        }

        [Fact]
        public void AQuestRunningWhenThePlayerQuitsGoesOnAtTheNextLaunch()
        {
            global::Game.Tests.Support.GameRun run = global::Game.Tests.Support.GameRun.Start();
            try
            {
                Assert.True(run.Boot(), run.ActiveSceneName);
                run.Stop();
                run = global::Game.Tests.Support.GameRun.Start(run.DataFolder);
                Assert.True(run.Boot(), run.ActiveSceneName);
                Post(new LevelProgressChangeMessage(11, "Level 11", 3, 1500));
                Birds(BirdColor.Red, 12);
                run.Stop();

                run = global::Game.Tests.Support.GameRun.Start(run.DataFolder);
                Assert.True(run.Boot(), run.ActiveSceneName);
                var quest = ServiceLocator.Resolve<IGameController>().QuestManager.QuestController;
                Assert.Equal("FirstEventQuest", quest.Name);
                Assert.Equal(12, quest.CurrentChainQuest.Objectives[0].CurrentProgress.Value);
            }
            finally
            {
                run.Delete();
            }
        }
    }
}
