/*
 * Spawns one reward box per configured anchor and keeps each box's visibility and open state in
 * line with quest progress. Initialize runs once, creating the boxes in anchor order and
 * subscribing to their clicks; each enable then refreshes them, and quest state change events
 * refresh them again while the object is enabled. A click on a closed box starts the box reward
 * tutorial for that box's quest number, unless a darkened popup background is showing.
 */
using System.Collections.Generic;
using BubbleBirds5.Controller;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.MetaGame.View;
using BubbleBirds5.Quest.Logic;
using BubbleBirds5.Quest.View;
using BubbleBirds5.ServiceLocator;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using CalveVel.View.Popups;

namespace BubbleBirds5.View.Map.Controls {
    public class RewardBoxesController : MonoBehaviour {
        private const string BOX_REWARD_NAME = "";

        [SerializeField] private GameObject _boxRewardsPrefab;
        [SerializeField] private List<Constructor.RewardBoxData> _boxRewardsParents;

        private List<RewardBoxViewController> _boxRewardControllers = new List<RewardBoxViewController>();
        
        private bool _inited;
        private BoxRewardTutorial _boxRewardTutorial;

        #region MonoBehaviour
        
        /// <summary>
        /// Initialize returns early after its first call, so re-enabling only refreshes the boxes
        /// from quest data.
        /// </summary>
        private void OnEnable() {
            Initialize();
            if (_inited) {
                SetAllButtonsVisability();
            }

            // Paired with the removal in OnDisable, so a disabled controller receives no quest
            // change events.
            GEvents.AddListener<GE_MetaGame.ChangeStateQuest> (OnMetagameQuestStatusChange);
        }

        private void OnDisable() {
            GEvents.RemoveListener<GE_MetaGame.ChangeStateQuest> (OnMetagameQuestStatusChange);
        }
        #endregion
#region Provate methods
        public void Initialize() {
            if (_inited) {
                return;
            }

            foreach (var rewardBoxData in _boxRewardsParents) {
                // Boxes are added in the same order as _boxRewardsParents, and
                // SetAllButtonsVisability relies on that order to pair entries by index.
                var boxReward = CreateBoxReward(rewardBoxData.transform);
                boxReward.SetData(rewardBoxData.QuestNumber);
                boxReward.RewardBoxClickEvent += OnBoxRewardClicked;
                _boxRewardControllers.Add(boxReward);
            }
            _inited = true;
        }

        private void OnDestroy () {
            foreach (var rewardBoxViewController in _boxRewardControllers){
                rewardBoxViewController.RewardBoxClickEvent-= OnBoxRewardClicked;
            }
        }

        private RewardBoxViewController CreateBoxReward (Transform parent) {
            var go = Instantiate (_boxRewardsPrefab, parent);
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            go.gameObject.name = BOX_REWARD_NAME + parent.name;
            NGUITools.MarkParentAsChanged (go);
            return go.GetComponent<RewardBoxViewController> ();
        }

        private void OnBoxRewardClicked(string data) {
            
            // Ignores box clicks while a popup's dark background is active.
            if (PopupAnimatedController.Instance.DarkBackActive) {
                return;
            }

            // Resolved on first use and cached; if resolving returns null, the next click tries
            // again.
            if (_boxRewardTutorial == null) {
                _boxRewardTutorial = ServiceLocator.ServiceLocator.Resolve<BoxRewardTutorial>();
            }

            if (_boxRewardTutorial != null) {
                _boxRewardTutorial.StartTutorial(data);
            }
        }
        
        private void SetAllButtonsVisability() {
            for (var i = 0; i < _boxRewardsParents.Count; i++) {
                // A box is shown while its quest is not closed and is shown open once the quest is
                // completed; for example, an open and completed quest gives a visible box whose
                // click opens the quest view.
                var questIsOpen = !QuestController.Instance.IsQuestClosed(_boxRewardsParents[i].QuestID);
                var isActiveBox = QuestController.Instance.IsQuestCompleted(_boxRewardsParents[i].QuestID);
                
                _boxRewardControllers[i].SetVisability(questIsOpen);
                _boxRewardControllers[i].IsActiveBox = isActiveBox;
            }
        }
        #endregion
        private void OnMetagameQuestStatusChange(GE_MetaGame.ChangeStateQuest data) {
            SetAllButtonsVisability();
        }
    }
}
