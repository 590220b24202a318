/*
 * Exposes a chest's read-only data: ID, type, reward list, open condition and a reactive state,
 * plus an event passing the chest and its new state.
 */
using System.Collections.Generic;
using Assets.Scripts.Chests.StaticData;
using UniRx;

namespace Assets.Scripts.Chests.Interfaces
{
    public interface IChestInformer
    {
        string ID { get; }
        ChestType Type { get; }
        List<BaseChestReward> Rewards { get; }
        IReadOnlyReactiveProperty<ChestState> State { get; }
        IChestOpenConditionInformer ConditionInformer { get; }
        event System.Action<IChestInformer, ChestState> OnChestStateChangeEvent;
    }
}
