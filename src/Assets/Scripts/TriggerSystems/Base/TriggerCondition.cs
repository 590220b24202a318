/*
 * Base for one condition of a trigger. Subclasses attach to their sources in Subscribe and
 * Unsubscribe, and set IsConditionCompleted in CheckConditionForCompletation. They then call
 * RaisedConditionTriggeredEvent, which fires OnConditionTriggeredEvent once and latches until
 * ResetConditionTriggered clears the flag.
 */
using System;
using UnityEngine;


namespace Assets.Scripts.TriggerSystems.Base
{
    public abstract class TriggerCondition
    {
        public bool IsConditionTriggered { get; protected set; }
        public bool IsConditionCompleted { get; protected set; }

        public string Name;

        public event Action<TriggerCondition> OnConditionTriggeredEvent;

        public TriggerConditionType ConditionType;

        private bool _enableLog;

        public abstract void Subscribe();
        public abstract void Unsubscribe();

        /// <summary>
        /// TriggerController passes false when it only wants a condition's IsConditionCompleted
        /// refreshed while checking a trigger.
        /// </summary>
        public abstract void CheckConditionForCompletation(bool needRaiseEvent = true);

        public override string ToString()
        {
            var debugStr = string.Format("[{0}] Name: {1}",
                GetType().Name, Name);

            return debugStr;
        }

        protected void ResetConditionTriggered()
        {
            IsConditionTriggered = false;
        }

        protected void RaisedConditionTriggeredEvent()
        {
            if (_enableLog)
            {
                Debug.LogFormat("[{0}] RaisedConditionTriggeredEvent - OK, IsConditionCompleted: {1}, IsConditionTriggered: {2}",
                    GetType().Name, IsConditionCompleted, IsConditionTriggered);
            }
            
            // The triggered flag is a latch, so repeat calls do nothing until
            // ResetConditionTriggered clears it.
            if (IsConditionTriggered)
                return;
			
            // An incomplete condition fires nothing and leaves the latch unset, so a later
            // completion can still fire.
            if (!IsConditionCompleted)
                return;
			
            IsConditionTriggered = true;

            if (OnConditionTriggeredEvent != null)
                OnConditionTriggeredEvent(this);
        }
    }
}
