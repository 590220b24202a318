/*
 * Defines the quest reward types, Ruby and GoldRuby, and a call that applies a list of quest
 * rewards.
 */
using System.Collections.Generic;

namespace Assets.Scripts.QuestSystem.Interfaces
{
    public enum QuestRewardType
    {
        Ruby,
        GoldRuby
    }
    public interface IQuestRewardApplier
    {
        void ApplyReward(List<QuestReward> questRewards);
    }
}
