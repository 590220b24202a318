/*
 * Carries the options for applying a reward: the apply mode, a completion callback, the place and
 * analytics labels, the title and description text, a clear-on-init flag, a display order and
 * challenge details.
 */
using System;

namespace BubbleBirds5.Controller.Shop
{
    public class InfoApplyReward
    {
        /// <summary>
        /// Chooses whether a reward is applied only visually, only in game logic, or both; the
        /// default is Both.
        /// </summary>
        public enum ApplyMode
        {
            VisualOnly, 
            LogicOnly, 
            Both
        }

        public ApplyMode CurrentMode = ApplyMode.Both;
        public Action onCompleteApply;
        public string place = "RewardApplyController";
        public string analyticMsg = "RewardApplyController";
        public string title = string.Empty;
        public string description = string.Empty;
        public bool ClearOnInit = true;
		public int orderShow;
		public string challengeId;
		public int challengeLevel;
		public int challengeNumberLevels;
		public bool showNameRewardsToTitle;
    }
}
