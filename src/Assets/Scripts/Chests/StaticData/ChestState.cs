/*
 * Chest states, declared as Closed, ReadyToOpen, ReadyToApplyReward and Done.
 */
namespace Assets.Scripts.Chests.StaticData
{
    public enum ChestState
    {
        Closed,
        ReadyToOpen,
        ReadyToApplyReward,
        Done,
    }
}
