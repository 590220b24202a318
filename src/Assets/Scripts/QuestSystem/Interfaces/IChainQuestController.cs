/*
 * Extends the chain quest informer with state export and restore, start and stop of processing,
 * and applying its reward.
 */
using Assets.Scripts.QuestSystem.Controllers;
using Assets.Scripts.QuestSystem.State;

namespace Assets.Scripts.QuestSystem.Interfaces
{
    public interface IChainQuestController : IChainQuestInformer
    {

        ChainQuestState GetState();
        void Init(ChainQuestState chainQuestState);

        void StartProcessing();
        void StopProcessing();
        void ApplyReward();
    }
}
