/*
 * Read-only view of a chain quest: description, reactive state, objective informers, rewards, and
 * whether its reward is ready.
 */
using System.Collections.Generic;
using UniRx;

namespace Assets.Scripts.QuestSystem.Interfaces
{
    public interface IChainQuestInformer
    {
        bool IsReadyToApplyQuestReward { get; }
        string ChainDescription { get; }
        IReadOnlyReactiveProperty<QuestStates> ChainState { get; }
        List<IQuestObjectiveInformer> Objectives { get; }   
        List<QuestReward> Rewards { get; }
    }
}
