/*
 * Registers chests, reacts to pause, has an Init call, and exposes the list of chest informers it
 * keeps.
 */
using System.Collections.Generic;
using Assets.Scripts.Chests;
using Assets.Scripts.Chests.Interfaces;
using Assets.Scripts.Core.Interfaces;

namespace Assets.Scripts.QuestSystem.Controllers
{
    public interface IQuestChestKeeper : IChestRegister, IApplicationPauseable
    {
        void Init();
        List<IChestInformer> ChestInformerList { get; }
    }
}
