/*
 * Shows one reward cell. SetData sets the icon that RewardApplyController names for the reward
 * type and shows the amount with a plus prefix, e.g. 5 becomes "+5", before passing the data to
 * the base.
 */
using BubbleBirds5.Controller.Shop;
using UnityEngine;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Challenges.UI
{
    public class UIReward : BaseButtonScroll<BaseReward>
    {
        [SerializeField]
        private UILabel number;
        [SerializeField]
        private UISprite icon;
        [SerializeField]
        private UISprite backAward;
        [SerializeField]
        private Color clBackAwardInProgress;

        public override void SetData(BaseReward data)
        {
            icon.spriteName = RewardApplyController.Instance.GetNameIconForReward(data.type);
            number.text = string.Format("+{0}", data.number);
            base.SetData(data);
        }

        /// <summary>
        /// true shows white over the award frame sprite; false tints with clBackAwardInProgress
        /// over the inner sprite.
        /// </summary>
        public void SetStateGetAward(bool val)
        {
            backAward.color = val ? Color.white : clBackAwardInProgress;
            backAward.spriteName = val ? "round_frame_award" : "Round_inner";
        }
    }
}
