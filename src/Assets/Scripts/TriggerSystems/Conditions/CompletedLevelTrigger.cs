/*
 * Condition that is met once the player has passed a given level. It seeds the last opened level
 * and its stars from the current profile's progress. It then updates them from every
 * LevelProgressChangeMessage and evaluates again. When the condition holds it posts
 * CheckEventStateMessage, which makes SceneLoadedTrigger conditions check again as well.
 */
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.TriggerSystems.Base;
using Assets.Scripts.TriggerSystems.Conditions;
using Assets.Scripts.TriggerSystems.EventMessage;
using QuestSystem.EventMessage;
using UnityEngine;
using CalveVel.Profile.Progress;

namespace Assets.Scripts.TriggerSystems.Conditions
{
    public class CompletedLevelTrigger : TriggerCondition, IHandleEventMessage<LevelProgressChangeMessage>
    {
        public int Level;

        /// <summary>
        /// Level number and star count from the last progress seen, whether read from the profile
        /// or from a message.
        /// </summary>
        private int _lastOpenedLevel;
        private int _stars;

        /// <summary>
        /// Set only after InnerInitLevel finishes reading the profile or finds no profile
        /// controller; otherwise the next check retries the read.
        /// </summary>
        private bool _wasInit;

        private bool _enableLog;

        protected CompletedLevelTrigger()
        {
            InnerInitLevel();
        }

        #region Events subscribe

        public override void Subscribe()
        {
            if (_enableLog)
            {
                Debug.LogFormat("[{0}] Subscribe - OK", GetType().Name);
            }
            EventNotificationSystem.EventNotificationSystem.Global.Subscribe<LevelProgressChangeMessage>(this);
        }

        public override void Unsubscribe()
        {
            if (_enableLog)
            {
                Debug.LogFormat("[{0}] Unsubscribe - OK", GetType().Name);
            }

            EventNotificationSystem.EventNotificationSystem.Global.Unsubscribe<LevelProgressChangeMessage>(this);
        }

        #endregion

        #region Overrides of TriggerCondition

        /// <summary>
        /// Check for being fulfilled by the trigger condition
        /// </summary>
        public override void CheckConditionForCompletation(bool needRaiseEvent = true)
        {
            // Both flags are cleared first so that a result from an earlier check never survives.
            IsConditionTriggered = false;
            IsConditionCompleted = false;

            if (_wasInit == false)
            {
                InnerInitLevel();
            }

            // Passed means a later level is open, or the target level itself has stars. For Level
            // 5: last level 6 gives true, last 5 with 2 stars gives true, and last 5 with 0 stars
            // gives false.
            var result = _lastOpenedLevel > Level || (_lastOpenedLevel == Level && _stars > 0);

            IsConditionCompleted = result;

            if (_enableLog)
            {
                Debug.LogFormat("[{0}] CheckConditionForCompletation - OK, lastOpenedLevel: {1}, Needed Level: {2}, completed: {3}", GetType().Name, _lastOpenedLevel, Level, IsConditionCompleted);
            }

            if (IsConditionCompleted)
            {
                // Posted on every check that finds the condition met, including repeated ones.
                EventNotificationSystem.EventNotificationSystem.Global.Post(this, new CheckEventStateMessage());
            }

            if (needRaiseEvent)
            {
                RaisedConditionTriggeredEvent();
            }
        }

        public void Handle(object sender, LevelProgressChangeMessage eventMessage)
        {
            // The values replace the stored ones as sent, even if the level number is lower than
            // before. Since _wasInit is not set here, a check that runs before a successful
            // profile read calls InnerInitLevel and may overwrite them.
            _lastOpenedLevel = eventMessage.LevelNumber;
            _stars = eventMessage.Stars;

            if (_enableLog)
            {
                Debug.LogFormat("[{0}] Handle - OK, lastOpenedLevel: {1}, Needed Level: {2}, stars: {3}", GetType().Name, _lastOpenedLevel, Level, eventMessage.Stars);
            }

            CheckConditionForCompletation(true);
        }

        private void InnerInitLevel()
        {
            // No profile controller counts as a fresh start: level 0 with no stars, and init is
            // marked done.
            if (!global::CalveVel.Helpers.Singleton.PermanentSingleton<BubbleBirds5.Controller.ProfileController>.Exist)
            {
                _lastOpenedLevel = 0;
                _stars = 0;
            }
            else
            {
                if (global::CalveVel.Helpers.Singleton.PermanentSingleton<BubbleBirds5.Controller.ProfileController>.Instance == null || global::CalveVel.Helpers.Singleton.PermanentSingleton<BubbleBirds5.Controller.ProfileController>.Instance.Current == null)
                {
                    // A missing profile or progress returns early with _wasInit still false, so
                    // the read is tried again on the next check.
                    return;
                }

                var progress = global::CalveVel.Helpers.Singleton.PermanentSingleton<BubbleBirds5.Controller.ProfileController>.Instance.Current.GetProgress();
                if(progress == null)
                {
                    return;
                }

                var lastLevelProgress = progress.GetLastLevelProgress();
                // With no last-level record the previous values stay, yet init is still marked
                // done.
                if (lastLevelProgress != null)
                {
                    _lastOpenedLevel = lastLevelProgress.LevelNumber;
                    _stars = lastLevelProgress.Stars;
                }
            }

            _wasInit = true;
        }

        #endregion
    }
}
