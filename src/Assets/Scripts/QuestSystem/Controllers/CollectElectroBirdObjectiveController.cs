/*
 * Adds each collected electro bird count to progress with no filtering. Progress is capped at the
 * target, and reaching the target completes the objective.
 */
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.QuestSystem.EventMessage;
using Assets.Scripts.QuestSystem.Interfaces;
using Assets.Scripts.QuestSystem.StaticData;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.QuestSystem.Controllers
{
    public class CollectElectroBirdObjectiveController : BasedObjectiveController<CollectElectroBirdEventMessage>
    {
        public CollectElectroBirdObjectiveController(BaseObjectiveParameter parameter) : base(parameter)
        {
        }

        public override void Handle(object sender, CollectElectroBirdEventMessage eventMessage)
        {
            // Example: Target 5, progress 4 and Count 3 give 7, so progress becomes 5, the state
            // becomes Completed and completion is raised.
            var currentProgress = _currentProgress.Value + eventMessage.Count;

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
