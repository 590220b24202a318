/*
 * Global events for the rewards UI. ApplyRewardsUI carries the rewards to present, their counts
 * before applying, text, an apply mode and a callback for when the UI is done. UIStateApplyRewards
 * reports whether that UI is shown.
 */
using System.Collections.Generic;
using BubbleBirds5.Controller.Shop;

namespace BubbleBirds5.GlobalEvents
{
    public class GE_Rewards
    {
        public sealed class ApplyRewardsUI : GlobalEvent
        {
            public List<BaseReward> rewards;
            /// <summary>
            /// Starts as an empty dictionary, unlike rewards, which stays null until it is set.
            /// </summary>
            public Dictionary<TypeReward, int> beforeApplyNumberReward = new Dictionary<TypeReward, int>();
            public System.Action onEndUIApplyRewards;
            public InfoApplyReward info;
            public string title = string.Empty;
            public string description = string.Empty;
            public InfoApplyReward.ApplyMode applyMode = InfoApplyReward.ApplyMode.Both;
            public bool showNameRewardsToTitle = false;
        }

        public sealed class UIStateApplyRewards : GlobalEvent
        {
            public bool isShow;
        }
    }
}
