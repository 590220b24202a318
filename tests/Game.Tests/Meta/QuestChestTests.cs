using System;
using System.IO;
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

            // Level 11 won (the message the quest trigger listens to; no game code posts it yet): the quest starts.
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
            Quit(next);
        }
            [Fact]
        public void TheChestRewardClaimedInTheBootedGameReachesTheProfile()
        {
            global::Game.Tests.Support.GameRun run = global::Game.Tests.Support.GameRun.Start();
            try
            {
                Assert.True(run.Boot(), run.ActiveSceneName);
                // The next launch opens the map, where the chest reward window shows.
                run.Stop();
                run = global::Game.Tests.Support.GameRun.Start(run.DataFolder);
                Assert.True(run.Boot(), run.ActiveSceneName);
                Assert.Equal("(xHD) Menu", run.ActiveSceneName);
                // The boot's quest and chest controllers save and let go, as on quitting; these take over from what they saved.
                Post(new ApplicationExitMessage());
                var game = Boot();
                var profile = PermanentSingleton<ProfileController>.Instance.Current;
                double coins = profile.Currency.GetCurrency("goldCoins").Value;
                int bombs = profile.PowerUps.GetPowerUpCount(PowerUpType.Bomb);

                // Level 11 won starts the quest; its first chain's birds and reward give 5 rubies, 5 more from any
                // reward fill the first chest's condition (10).
                Post(new LevelProgressChangeMessage(11, "Level 11", 3, 1500));
                Birds(BirdColor.Red, 30);
                for (int i = 0; i < 5; i++)
                    Post(new CollectElectroBirdEventMessage(1));
                Birds(BirdColor.Blue, 3);
                game.QuestManager.QuestController.CurrentChainQuest.ApplyReward();
                PermanentSingleton<RewardApplyController>.Instance.ApplyReward(TypeReward.Rubys, 5);
                var chest = game.ChestManager.GetChestController("EventChest_1");
                Assert.Equal(ChestState.ReadyToOpen, chest.State.Value);
                chest.OpenChest();
                chest.ApplyReward();

                Assert.Equal(ChestState.Done, chest.State.Value);
                Assert.Equal(coins + 100, profile.Currency.GetCurrency("goldCoins").Value);
                Assert.Equal(bombs + 1, profile.PowerUps.GetPowerUpCount(PowerUpType.Bomb));
                chest.ApplyReward();
                Assert.Equal(coins + 100, profile.Currency.GetCurrency("goldCoins").Value);
                Quit(game);
            }
            finally
            {
                run.Stop();
                run.Delete();
            }
        }
    }
}
