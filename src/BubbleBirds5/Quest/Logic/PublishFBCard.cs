/*
 * A quest made of collection-inventory conditions and share conditions. ValidateState triggers
 * completion once when the base validation reports completed. ProcessQuestComplete closes the
 * quest only when every condition counts as done. GetCurrentGoalsParams hides the share goals
 * until every collection condition is complete. Conditions advance one at a time in list order.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.Controller;
using UnityEngine;
using CalveVel.Helpers;
using CalveVel.Profile;

namespace BubbleBirds5.Quest.Logic
{
    [Serializable]
    public class PublishFBCard : QuestBase
    {
        /// <summary>
        /// Set before ProcessQuestComplete is called, so ValidateState triggers completion at most
        /// once per instance.
        /// </summary>
        private bool _rewardGranted;

        public PublishFBCard() : base() { }

        protected override void OnInit() { }

        /// <summary>
        /// base.ValidateState is called again rather than reusing its first result, so the returned
        /// value is taken after ProcessQuestComplete has run.
        /// </summary>
        protected override QuestState ValidateState()
        {
            if (base.ValidateState() == QuestState.completed && _rewardGranted == false)
            {
                _rewardGranted = true;
                ProcessQuestComplete();
            }
            
            return base.ValidateState();
        }

        public override void ProcessQuestProgress()
        {
            foreach (var condition in CompleteСonditions)
            {
                if (condition.State != ConditionState.completed)
                {
                    condition.ProcessQuestProgress();
                    break;
                }
            }

            base.ProcessQuestProgress();
        }

        /// <summary>
        /// Each CollectionInventory condition is completed and counted whatever its state. A share
        /// condition counts only if it is already completed, and any other condition type never
        /// counts. Example: two collection conditions plus one unfinished share condition give 2 of
        /// 3, so the quest goes back to inProgress.
        /// </summary>
        public override void ProcessQuestComplete()
        {
            var doneConditions = 0;
                
            foreach (var condition in CompleteСonditions)
            {
                if (condition is CollectionInventory)
                {
                    condition.ProcessComplete();
                    doneConditions++;
                }
                else if (condition is ConditionShareFb &&
                         condition.State == ConditionState.completed)
                {
                    doneConditions++;
                }
            }
            
            if (doneConditions == CompleteСonditions.Count)
            {
                State = QuestState.closed;
                base.ProcessQuestComplete();
            }
            else
            {
                State = QuestState.inProgress;
            }
        }

        /// <summary>
        /// Collection goals come first. Share goals are appended only when every
        /// CollectionInventory condition is completed, which includes the case where there are
        /// none. Conditions of unknown type are logged and left out.
        /// </summary>
        public override List<GoalQuestParam> GetCurrentGoalsParams()
        {
            List<GoalQuestParam> collectionInventoryGoals = new List<GoalQuestParam>();
            List<GoalQuestParam> conditionShareFbGoals = new List<GoalQuestParam>();

            bool completedCollectionInventory = true;
            
            foreach (var condition in CompleteСonditions)
            {
                if (condition is CollectionInventory)
                {
                    if (condition.State != ConditionState.completed)
                    {
                        completedCollectionInventory = false;
                    }
                    
                    collectionInventoryGoals.AddRange(condition.GoalsConditionData);
                }
                else if (condition is ConditionShareFb)
                {
                    conditionShareFbGoals.AddRange(condition.GoalsConditionData);
                }
                else
                {
                    Debug.LogError("!Unknown condition type!");
                }
            }

            if (completedCollectionInventory)
            {
                collectionInventoryGoals.AddRange(conditionShareFbGoals);
            }

            return collectionInventoryGoals;
        }
    }
}
