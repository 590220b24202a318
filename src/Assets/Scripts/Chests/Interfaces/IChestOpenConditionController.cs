/*
 * Adds start and stop of progress tracking to the condition informer, along with state export and
 * restore and an event carrying the controller and a bool flag.
 */
using Assets.Scripts.Chests.StaticData;

namespace Assets.Scripts.Chests.Interfaces
{
    public interface IChestOpenConditionController : IChestOpenConditionInformer
    {
        void StartProcessing();

        void StopProcessing();
        ChestOpenConditionState GetState();
        event System.Action<IChestOpenConditionController, bool> OnChestOpenConditionEvent;
        void Init(ChestOpenConditionState state);
    }

}
