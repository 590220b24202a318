/*
 * Holds registered triggers, each a set of conditions plus one reaction, and runs the reaction
 * once every condition is complete. Registering attaches the controller to each condition's
 * triggered event, calls each condition's Subscribe, then polls all conditions at once, so a
 * trigger that already holds completes inside RegisterTrigger. When a condition fires, the
 * controller finds its trigger and polls the sibling conditions without asking them to raise
 * events. If all are complete, it removes and unsubscribes the trigger, executes the reaction and
 * raises OnTriggerCompletedEvent. GetState lists the names still pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Assets.Scripts.TriggerSystems.StaticData;


namespace Assets.Scripts.TriggerSystems.Base
{
    public class TriggerController: ITriggerController
    {
        public event Action<TriggerStaticData> OnTriggerCompletedEvent;


        /// <summary>
        /// Pending triggers; names are unique here because RegisterTrigger ignores a trigger whose
        /// Name already exists.
        /// </summary>
        private readonly List<TriggerStaticData> _triggers = new List<TriggerStaticData>();
        
        private bool _enableLog = false;

        public void RegisterTrigger(TriggerStaticData triggerStaticData)
        {
            // Duplicates are found by Name, not by reference, so a different object with an
            // existing name is silently ignored.
            var triggerAlreadyRegistred = _triggers.Any(trigger => trigger.Name.Equals(triggerStaticData.Name));

            if (triggerAlreadyRegistred)
                return;
            
            _triggers.Add(triggerStaticData);
            SubscribeTrigger(triggerStaticData);

            if (_enableLog)
                Debug.LogFormat("[{0}] RegisterTrigger: {1}", GetType().Name, triggerStaticData.Name);

            // Checked after subscribing, so a trigger whose conditions already hold is completed
            // and removed before this call returns.
            CheckTriggerForCompletation(triggerStaticData);
        }

        public void RemoveTrigger(TriggerStaticData triggerStaticData)
        {
            // Unsubscribing before removal stops this trigger's conditions from calling back into
            // the controller.
            UnsubscribeTrigger(triggerStaticData);
            _triggers.Remove(triggerStaticData);

            if (_enableLog)
                Debug.LogFormat("[{0}] RemoveTrigger: {1}", GetType().Name, triggerStaticData.Name);
        }
        
        public TriggerControllerState GetState()
        {
            var triggersInProcessingList = new List<string>();
            
            foreach (var triggerInfo in _triggers)
            {
                triggersInProcessingList.Add(triggerInfo.Name);
            }

            var state = new TriggerControllerState(triggersInProcessingList);

            return state;
        }

        private void OnTriggerConditionCompletedHandler(TriggerCondition condition)
        {
            if (_enableLog)
                Debug.LogFormat("[{0}] OnTriggerConditionCompletedHandler: {1}", GetType().Name, condition.Name);

            // The firing condition already counts as complete; only its siblings are polled.
            var isCompleted = CheckOtherConditionForCompletation(condition);

            if (!isCompleted)
                return;

            var triggerData = GetStaticDataByConditoin(condition);

            CompleteTrigger(triggerData);
        }

        private bool CheckOtherConditionForCompletation(TriggerCondition condition)
        {
            if (_enableLog)
                Debug.LogFormat("[{0}] CheckOtherConditionForCompletation: {1}", GetType().Name, condition.Name);

            var triggerData = GetStaticDataByConditoin(condition);

            if (triggerData == null)
                return false;
            
            // A single-condition trigger completes as soon as that condition fires.
            if (triggerData.Conditions.Count == 1)
                return true;
            
            foreach (var itCondition in triggerData.Conditions)
            {
                if (itCondition == condition)
                    continue;
                
                // Passing false polls the sibling; the result is read from IsConditionCompleted
                // rather than from an event.
                itCondition.CheckConditionForCompletation(false);

                if (!itCondition.IsConditionCompleted)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the first registered trigger whose list holds this exact condition object, or
        /// null if none does.
        /// </summary>
        private TriggerStaticData GetStaticDataByConditoin(TriggerCondition condition)
        {
            Predicate<TriggerStaticData> predicate = trigger => trigger.Conditions.Contains(condition);
            var triggerData = _triggers.Find(predicate);
            
            return triggerData;
        }

        private void DoReact(TriggerReact triggerReact)
        {
            if (_enableLog)
                Debug.LogFormat("[{0}] DoReact: {1}", GetType().Name, triggerReact.Name);
            triggerReact.Execute();
        }
        
        private void SubscribeToCondition(TriggerCondition condition)
        {
            condition.OnConditionTriggeredEvent += OnTriggerConditionCompletedHandler;
        }

        private void UnsubscribeFromCondition(TriggerCondition condition)
        {
            condition.OnConditionTriggeredEvent -= OnTriggerConditionCompletedHandler;
        }
        
        private void SubscribeTrigger(TriggerStaticData staticData)
        {
            foreach (var condition in staticData.Conditions)
            {
                // The handler is attached before condition.Subscribe, so an event raised while the
                // condition subscribes already reaches the controller.
                SubscribeToCondition(condition);
                condition.Subscribe();
            }
        }

        private void UnsubscribeTrigger(TriggerStaticData staticData)
        {
            foreach (var condition in staticData.Conditions)
            {
                UnsubscribeFromCondition(condition);
                condition.Unsubscribe();
            }
        }

        private void RaiseTriggerCompletedEvent(TriggerStaticData staticData)
        {
            if (_enableLog)
                Debug.LogFormat("[{0}] RaiseTriggerCompletedEvent: {1}", GetType().Name, staticData.Name);
            
            if (OnTriggerCompletedEvent != null)
                OnTriggerCompletedEvent(staticData);
        }
        
        private void CheckTriggerForCompletation(TriggerStaticData staticData)
        {
            var completedTrigger = true;
            
            foreach (var condition in staticData.Conditions)
            {
                // Stops at the first incomplete condition; a trigger with an empty condition list
                // counts as complete and completes at once.
                condition.CheckConditionForCompletation(false);
                
                if (!condition.IsConditionCompleted)
                {
                    completedTrigger = false;
                    break;
                }
            }
            
            if (completedTrigger)
            {
                CompleteTrigger(staticData);
            }
        }

        private void CompleteTrigger(TriggerStaticData triggerStaticData)
        {
            // Removal comes first, so the trigger is unsubscribed and off the pending list before
            // its reaction runs; a reaction that registers the same name again is then accepted.
            RemoveTrigger(triggerStaticData);

            var triggerReaction = triggerStaticData.Reaction;
            DoReact(triggerReaction);
            RaiseTriggerCompletedEvent(triggerStaticData);
        }
    }
}
