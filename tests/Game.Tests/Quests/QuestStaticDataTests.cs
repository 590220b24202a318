/*
 * Checks that the storage manager reads the shipped static data for chests, quests and triggers.
 * The constructor points the engine at the repository's src/Resources folder and at a fresh
 * temporary data folder. The test then loads one chest, one quest and one trigger by ID and checks
 * their parsed types and fields.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Scripts.Chests.StaticData;
using Assets.Scripts.QuestSystem;
using Assets.Scripts.QuestSystem.StaticData;
using Assets.Scripts.TriggerSystems.Reactions;
using UnityEngine;
using Xunit;

namespace Game.Tests.Quests
{
    [Collection("Engine")]
    public class QuestStaticDataTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own fresh data folder.
        /// </summary>
        public QuestStaticDataTests()
        {
            EngineSettings.ResourcesFolder = FindResourcesFolder();
            EngineSettings.DataFolder = Path.Combine(Path.GetTempPath(), "quests-" + Path.GetRandomFileName());
        }

        [Fact]
        public void TheStorageReadsTheShippedChestQuestAndTriggerData()
        {
            var chests = Assets.Scripts.StorageManager.StorageManager.Chest.LoadAllStaticDatas();
            var chest = chests.Single(c => c.ID == "EventChest_2");
            Assert.Equal(ChestOpenConditionType.CollectRubies, chest.OpenConditionParameter.Type);
            // The second reward is checked to be parsed as a temporal chest reward.
            Assert.IsType<TemporalChestReward>(chest.Rewards[1]);

            var quest = Assets.Scripts.StorageManager.StorageManager.Quest.LoadStaticData("FirstEventQuest");
            Assert.Contains("EventChest_1", quest.ChestRewardIDList);
            var objective = quest.QuestChains[0].Objectives[0];
            Assert.Equal(ObjectiveTypes.CollectCollorBird, objective.GeObjectiveTypes());

            var trigger = Assets.Scripts.StorageManager.StorageManager.Trigger.LoadStaticData("FirstEventQuestTutorial_2_trigger");
            var reaction = Assert.IsType<StartTutorial>(trigger.Reaction);
            Assert.Equal("FirstEventQuestTutorial_2", reaction.TutorialName);
        }

        private static string FindResourcesFolder()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            // Walks up from the test binary's folder until an ancestor holds src/Resources.
            while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "src", "Resources")))
            {
                dir = dir.Parent;
            }
            // When no ancestor holds the folder, the loop ends with dir null and this line throws.
            return Path.Combine(dir.FullName, "src", "Resources");
        }
    }
}
