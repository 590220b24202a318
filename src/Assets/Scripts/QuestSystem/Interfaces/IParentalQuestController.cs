/*
 * Adds to the parental quest informer its chain quests and the current one, and the chest reward
 * IDs. It also offers state export and restore, starting the quest, and a completion-named event
 * that passes the controller.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.QuestSystem.Controllers;
using Assets.Scripts.QuestSystem.State;

namespace Assets.Scripts.QuestSystem.Interfaces
{
    public interface IParentalQuestController : IParentalQuestInformer
    {
        List<IChainQuestController> ChainQuests { get; }
        IChainQuestController CurrentChainQuest { get; }
        List<string> ChestRewardIdList { get; }

        ParentalQuestState GetState();
        
        void StartQuest();
        void Init(ParentalQuestState parentalQuestState);
        event Action<IParentalQuestController> OnParentalQuestCompleted;

    }
}
