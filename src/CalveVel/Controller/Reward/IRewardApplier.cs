/*
 * A single-method contract that takes an IReward and returns nothing.
 */
using CalveVel.Model.Rewards;

namespace CalveVel.Controller.Reward
{
    public interface IRewardApplier
    {
        void ApplyReward(IReward reward);
    }
}
