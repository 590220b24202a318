/*
 * Adds to the objective informer a reactive calculated progress and start, stop and close calls.
 * It also offers state export and restore, and an event passing the objective itself.
 */
using System;
using Assets.Scripts.QuestSystem.State;
using UniRx;

namespace Assets.Scripts.QuestSystem.Interfaces
{
    public interface IQuestObjective : IQuestObjectiveInformer
    {
        IReadOnlyReactiveProperty<float> CalculatedProgress { get; }
        void StartProcessing();
        void StopProcessing();
        void Close();
        QuestObjectiveState GetState();
        void InitProgress(QuestObjectiveState questObjectiveState);
        event Action<IQuestObjective> OnQuestObjectiveCompletedEvent;
    }
}
