/*
 * Drives the chest flow by hand from the inspector context menu. The steps are: build static chest
 * data, start a controller from it, post ruby-change messages, snapshot the controller state to
 * JSON, rebuild a fresh controller from that JSON, then open the chest and apply its reward. The
 * actions share the fields below, so they must run in that order. For example, StartChestProcess
 * needs both Start and PrepareChestStaticData to have run, and InitFromJson needs the JSON written
 * by GetChestOpenState.
 */
using System.Collections.Generic;
using Assets.Scripts.Chests.Interfaces;
using Assets.Scripts.Chests.StaticData;
using Assets.Scripts.EventNotificationSystem;
using UnityEngine;

namespace Assets.Scripts.Chests.Tests {
    public class ChestTest : MonoBehaviour{
        
        #region Private Members

        /// <summary>
        /// Added to the running ruby total on every post; four posts take the total from 0 to 40,
        /// the Target of the open condition built below.
        /// </summary>
        private const int DELTA_RUBY = 10;
        private ChestStaticData _chestStaticData;
        private IChestController _chestController;
        private ChestControllerState _chestControllerState;
        private string _chestStateInJson;
        private IChestRewardApplyController _chestRewardApplyController;
        /// <summary>
        /// Running ruby total sent in each message; nothing here resets it, so it keeps growing
        /// across controller restarts.
        /// </summary>
        private int _rubyCount;

        #endregion

        #region MonoBehaviour

        private void Start() {
            // Created once here and handed to every controller made later, so the context-menu
            // actions that build a controller work only after Start has run in play mode.
            _chestRewardApplyController = ChestFactory.Controllers.CreateChestRewardApplyController();
        }

        private void Update() {
        }

        #endregion

        #region Test context menu actions
        
        [ContextMenu ("Prepare Chest Static Data")]
        private void PrepareChestStaticData() {
            ChestOpenConditionParameter openConditionParameter = new ChestOpenConditionParameter {
                ChestId = 0,
                Target = 40,
                Title = "Collect Rubies",
                Type = ChestOpenConditionType.CollectRubies
            };

            BaseChestReward coinsReward = new CountingChestReward {
                Reward = ChestRewardType.Coins,
                Count = 100
            };

            BaseChestReward livesReward = new TemporalChestReward {
                Reward = ChestRewardType.PermanentLives,
                TimeInSec = 200
            };

            List<BaseChestReward> rewardList = new List<BaseChestReward> {
                coinsReward, livesReward
            };

            _chestStaticData = new ChestStaticData {
                ID = "chest_01",
                Type = ChestType.Bronze,
                Rewards = rewardList,
                OpenConditionParameter = openConditionParameter
            };
        }
        
        [ContextMenu ("Start Chest Process")]
        private void StartChestProcess() {
            _chestController = ChestFactory.Controllers.CreateController(_chestStaticData, _chestRewardApplyController);
            _chestController.StartProcess();
        }
        
        [ContextMenu ("Post Get Rubies Message (+10)")]
        private void PostGetRubiesMessage() {
            _rubyCount += DELTA_RUBY;
            // Carries both the new total and the step, e.g. (10, 10) on the first post and (20,
            // 10) on the second.
            var changeEventMessage = new RubyChangeEventMessage(_rubyCount, DELTA_RUBY);
            EventNotificationSystem.EventNotificationSystem.Global.Post(this, changeEventMessage);
        }
        
        [ContextMenu ("Get Chest Open State")]
        private void GetChestOpenState() {
            _chestControllerState = _chestController.GetState();
            _chestStateInJson = Serialization.Serialization.Json.Serialize(_chestControllerState);
            Debug.LogFormat("[ChestTest] ChestController State: {0}, inJson: {1}", _chestControllerState, _chestStateInJson);
        }
        
        [ContextMenu ("Init from JSON")]
        private void InitFromJson() {
            // The current controller is stopped before the field is overwritten, since afterwards
            // nothing here holds a reference to it.
            _chestController.StopProcess();
            _chestController = ChestFactory.Controllers.CreateController(_chestStaticData, _chestRewardApplyController);

            // Reads back the JSON saved by GetChestOpenState; the as cast yields null if the
            // result is not a ChestControllerState, and that null is what Init receives.
            _chestControllerState = Serialization.Serialization.Json.DeSerialize(_chestStateInJson, typeof(ChestControllerState)) as ChestControllerState;
            _chestController.Init(_chestControllerState);
        }

        [ContextMenu ("Open Chest")]
        private void OpenChest() {
            _chestController.OpenChest();
        }
        
        [ContextMenu ("Apply Reward")]
        private void ApplyReward() {
            _chestController.ApplyReward();
        }
        
        #endregion
    }
}
