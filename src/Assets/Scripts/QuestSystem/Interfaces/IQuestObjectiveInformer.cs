/*
 * Read-only view of one quest objective: target, description, name, integer ID and objective type,
 * reactive progress and state, sprite and notification title, plus an untyped extra parameter.
 */
using UniRx;

namespace Assets.Scripts.QuestSystem.Interfaces
{
    public interface IQuestObjectiveInformer
    {

        int Target { get; }
        string Description { get; }
        string Name { get; }
        int ID { get; }
        ObjectiveTypes ObjectiveType { get; }
        IReadOnlyReactiveProperty<int> CurrentProgress { get; }
        IReadOnlyReactiveProperty<QuestStates> CurrentState { get; }
        string ObjectiveSprite { get; }
        string NotificationTitle { get; }
        /// <summary>
        /// дополнительный параметр, используемый в некоторых местах. 
        /// </summary>
        object AdditionalParameter { get; }

    }
}
