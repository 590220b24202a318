using System;
using System.Globalization;
using System.IO;
using BubbleBirds5.Controller;
using BubbleBirds5.MetaGame.Controller;
using BubbleBirds5.Quest.Logic;
using BubbleBirds5.ServerConfig.Logic;
using CalveVel.Helpers.Singleton;
using CalveVel.Profile;
using Game.Tests.Ops;
using Game.Tests.Support;
using UnityEngine;
using Xunit;

namespace Game.Tests.Meta
{
    // The map's meta game button (MetaGameView in "(xHD) Menu"): the event is available while the server
    // config's "metagame_end_date" lies ahead, and the button then shows the event map's icon and the time
    // left; the config arrives on one launch and is read on the next. While the event runs, the meta map's buildings
    // (QuestController over Quests.json, one MetaMapBuilding quest a building) run in turn and the quests
    // button's badge tells when the running building has what it needs in the profile's inventory.
    [Collection("Engine")]
    public class MetaGameViewTests
    {
        [Fact]
        public void WithAnEndDateAheadTheMapShowsTheEventButtonTheTimeLeftAndTheRunningBuildingsState()
        {
            string end = DateTime.UtcNow.AddDays(2).AddHours(3).ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
            string data = OpsRun.NewDataFolder("{\"values\":{\"metagame_end_date\":\"" + end + "\"}}");
            GameRun first = GameRun.Start(data);
            Assert.True(first.Boot());
            Assert.True(first.StepUntil(() => PermanentSingleton<ConfigController>.Instance.ConfigManager.DateLastSynch != string.Empty, 20f));
            first.Stop();

            GameRun run = GameRun.Start(data);
            try
            {
                Assert.True(run.Boot());
                Assert.Equal("(xHD) Menu", run.ActiveSceneName);
                Assert.True(run.StepUntil(() => GameObject.Find("UIController/MetaGameView/MetaGameButton") != null, 20f));
                Assert.True(PermanentSingleton<MetaGameController>.Instance.IsMetaGameAvailable);
                Assert.False(PermanentSingleton<MetaGameController>.Instance.IsMetaGameActive);
                // The home map shows the way to the event map.
                Assert.NotNull(GameObject.Find("UIController/MetaGameView/MetaGameButton/MetaGameIcon"));
                Assert.Null(GameObject.Find("UIController/MetaGameView/MetaGameButton/HomeIcon"));
                Assert.StartsWith("2d 2h", GameObject.Find("UIController/MetaGameView/MetaGameButton/Timer").GetComponent<UILabel>().text);

                // The first building (Quests.json: building_1, Quest_building_1.json: 3 sprouts, 2 water) runs; its
                // badge shows once the profile holds what it needs and no queued window (here the map's
                // level-button tutorial, ended by tapping level 1) is up.
                Assert.NotNull(GameObject.Find("UIController/MetaGameView/QuestsButton"));
                Assert.Equal("building_1", PermanentSingleton<QuestController>.Instance.RunningQuest.ID);
                InventoryComponent inventory = PermanentSingleton<ProfileController>.Instance.Current.Inventory;
                inventory.GetItem(MetaGameConsts.InventoryItemId.Sprout).Count = 3;
                Assert.True(run.StepUntil(() => GameObject.Find("TutorialLightCurLevelBtn/Hint") != null, 30f));
                run.Click("Control_Point_01/_levelButton");
                run.Step(5);
                Assert.Null(GameObject.Find("UIController/MetaGameView/QuestsButton/Indicator"));
                inventory.GetItem(MetaGameConsts.InventoryItemId.Water).Count = 2;
                run.Step(2);
                Assert.Equal(QuestState.completed, PermanentSingleton<QuestController>.Instance.RunningQuest.State);
                Assert.NotNull(GameObject.Find("UIController/MetaGameView/QuestsButton/Indicator"));

                // The event button queues the event's news popup, which opens and, closed, lets the queue go on.
                run.Click("UIController/MetaGameView/MetaGameButton");
                Assert.True(run.StepUntil(() => GameObject.Find("UIController/MetagameNewsView") != null, 10f));
                run.Step(2);
                run.Click("UIController/MetagameNewsView/CloseButton");
                Assert.True(run.StepUntil(() => !PermanentSingleton<BubbleBirds5.Queue.ShowQueueController>.Instance.IsExistQueue, 10f));

                // The quests button opens the meta quests' window: the building's goals as the inventory
                // fills them (the last goal shows, water 2/2), and its completion hands out Quest_building_1's
                // reward (150 coins).
                run.Click("UIController/MetaGameView/QuestsButton");
                Assert.True(run.StepUntil(() => GameObject.Find("UIController/QuestView/MovePart/QuestItem/CompletedButton") != null, 10f));
                Assert.Equal("Collect sprouts and water for the first building.", GameObject.Find("UIController/QuestView/MovePart/QuestItem/Description").GetComponent<UILabel>().text);
                Assert.Equal("2/2", GameObject.Find("UIController/QuestView/MovePart/QuestItem/GoalInfo").GetComponent<UILabel>().text);
                Assert.NotNull(GameObject.Find("UIController/QuestView/MovePart/QuestItem/Building1"));
                Assert.Null(GameObject.Find("UIController/QuestView/MovePart/QuestItem/Building2"));
                double coins = PermanentSingleton<ProfileController>.Instance.Current.Currency.GetCurrency("goldCoins").Value;
                run.Click("UIController/QuestView/MovePart/QuestItem/CompletedButton");
                Assert.True(run.StepUntil(() => PermanentSingleton<ProfileController>.Instance.Current.Currency.GetCurrency("goldCoins").Value == coins + 150, 20f));
            }
            finally
            {
                run.Delete();
            }
        }

        // The quests' loading holds the loading screen until the last quest (Quests.json) and its conditions are
        // read; it ends even when that entry's type or file, or its condition's type, does not resolve.
        [Theory]
        [InlineData("Quests.json", "\"type\": \"MetaMapBuilding\", \"dataFilePath\": \"Quest_building_2.json\"", "\"type\": \"NoSuchQuest\"")]
        [InlineData("Quests.json", "Quest_building_2.json", "NoSuchFile.json")]
        [InlineData("Quest_building_2.json", "\"conditionType\": \"CollectionInventory\", \"conditionParam\": { \"data\": { \"id\": \"Lumber\"", "\"conditionType\": \"NoSuchCondition\", \"conditionParam\": { \"data\": { \"id\": \"Lumber\"")]
        public void TheQuestsLoadingEndsWhenTheLastQuestDoesNotResolve(string file, string from, string to)
        {
            string data = Path.Combine(Path.GetTempPath(), "gamerun-" + Guid.NewGuid().ToString("N"));
            string resources = GameRun.CopyResources(data);
            string changed = Path.Combine(resources, "JSON", file);
            File.WriteAllText(changed, File.ReadAllText(changed).Replace(from, to));
            GameRun run = GameRun.Start(data, filesFolder: Path.Combine(resources, "JSON"), resourcesFolder: resources);
            try
            {
                Assert.True(run.Boot(), run.ActiveSceneName);
                Assert.True(run.StepUntil(() => !CalveVel.Controller.LoadingController.Instance.Showed, 30f));
            }
            finally
            {
                run.Delete();
            }
        }

        // A level opened while the event map is shown loads through the event's own level list.
        [Fact]
        public void ALevelOpenedOnTheEventMapLoads()
        {
            using (GameRun run = GameRun.Start())
            {
                Assert.True(run.Boot());
                PermanentSingleton<MetaGameController>.Instance.IsMetaGameActive = true;
                BubbleBirds5.Model.Level.Level loaded = null;
                PermanentSingleton<LevelController>.Instance.LoadLevel("Level 1", 1, level =>
                {
                    PermanentSingleton<LevelController>.Instance.CurrentLevel = level;
                    loaded = level;
                }, string.Empty, "map");
                Assert.True(run.StepUntil(() => loaded != null, 20f));
            }
        }
    }
}
