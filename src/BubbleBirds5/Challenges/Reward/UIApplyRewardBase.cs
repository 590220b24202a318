/*
 * Base for reward views: IsSupportReward picks the view for a reward, Play shows it with a
 * completion callback, ForceHide stops it, and EndAnimHide deactivates the object.
 */
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.GlobalEvents;
using UnityEngine;

namespace BubbleBirds5.Challenges.Reward
{
    public abstract class UIApplyRewardBase : MonoBehaviour
    {
        public abstract void Play(GE_Rewards.ApplyRewardsUI dataEvent, BaseReward reward,
            System.Action<BaseReward> complete = null);

        public abstract bool IsSupportReward(BaseReward reward);

        public abstract void ForceHide();

        public void EndAnimHide()
        {
            gameObject.SetActive(false);
        }
    }
}
