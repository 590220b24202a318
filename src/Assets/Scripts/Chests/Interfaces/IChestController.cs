/*
 * Extends the chest informer with commands to open the chest, apply its reward, export and restore
 * its ChestControllerState, and start or stop processing.
 */
using Assets.Scripts.Chests.StaticData;
using UniRx;

namespace Assets.Scripts.Chests.Interfaces
{
    public interface IChestController : IChestInformer
    {
        IChestOpenConditionController ChestOpenCondition { get; }
        /// <summary>
        /// открывает сундук, без трат голубей
        /// </summary>
        void OpenChest();
        void ApplyReward();

        ChestControllerState GetState();
        void Init(ChestControllerState state);
        void StartProcess();
        void StopProcess();
    }
}
