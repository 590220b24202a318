/*
 * Counts collected birds toward the objective target, optionally only birds of one color. Once the
 * running total reaches the target, it marks the objective Completed and raises completion.
 */
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.QuestSystem.EventMessage;
using Assets.Scripts.QuestSystem.Interfaces;
using Assets.Scripts.QuestSystem.StaticData;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.QuestSystem.Controllers
{
    public class CollectBirdObjectiveController : BasedObjectiveController<CollectBirdEventMessage>
    {
        private readonly bool _enableLog;

        public CollectBirdObjectiveController(BaseObjectiveParameter parameter) :
            base(parameter)
        {

        }

        /// <summary>
        /// Null when the parameter is of some other type, and then Handle counts birds of every
        /// color.
        /// </summary>
        private ColllectColorBirdObjectiveParameter BirdObjectiveParameter =>
            _baseObjectiveParameter as ColllectColorBirdObjectiveParameter;

        public override void Handle(object sender, CollectBirdEventMessage eventMessage)
        {
            if (BirdObjectiveParameter != null &&
                BirdObjectiveParameter.BirdColor != eventMessage.BirdColor)
            {
                return;
            }

            if (_enableLog)
            {
                Debug.LogFormat("[{0}] Handle CollectBirdEventMessage - OK, bird color: {1}, count: {2}", GetType().Name, eventMessage.BirdColor, eventMessage.Count);
            }

            // Example: progress 3, Count 2 and Target 4 give 5, so progress is capped at 4 and the
            // objective completes. Progress 3 with Count 0 stays at 3.
            var currentProgress = _currentProgress.Value + eventMessage.Count;

            // Nothing here checks whether the state is already Completed. Further messages stop
            // only because the chain's completion handler calls StopProcessing.
            if (currentProgress >= Target)
            {
                _currentProgress.Value = Target;
                _currentState.Value = QuestStates.Completed;
                RaiseQuestObjectiveCompletation();
            }
            else
            {
                _currentProgress.Value = currentProgress;
            }
        }
    }
}
