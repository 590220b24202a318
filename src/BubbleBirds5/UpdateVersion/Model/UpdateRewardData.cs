/*
 * Collects rewards handed out during migration, holding at most one entry per reward type.
 */
using System.Collections.Generic;
using BubbleBirds5.Controller.Shop;

namespace BubbleBirds5.UpdateVersion.Model
{
    public sealed class UpdateRewardData
    {
        private List<BaseReward> rewards = new List<BaseReward>();

        public List<BaseReward> Rewards
        {
            get { return rewards; }
        }

        public void AddReward(BaseReward addReward)
        {
            // Example: adding type X with number 3 when an X with number 2 already exists raises
            // it to 5, and the incoming object is not stored.
            var currentReward =rewards.Find((val) => val.type == addReward.type);
            if (currentReward != null)
                currentReward.number += addReward.number;
            else
                rewards.Add(addReward);
        }
    }
}
