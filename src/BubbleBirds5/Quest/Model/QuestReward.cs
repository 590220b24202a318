/*
 * Holds the rewards parsed from a JSON array, building one BaseReward from each element's object.
 */
using System.Collections.Generic;
using BubbleBirds5.Controller.Shop;
using Boomlagoon.JSON;

namespace BubbleBirds5.Quest.Model {
    public class QuestReward {
        private List<BaseReward> _allReward = new List<BaseReward>();
        
        public QuestReward(JSONArray dataRewards) {
            _allReward.Clear();
            foreach (var data in dataRewards) {
                _allReward.Add(new BaseReward(data.Obj));
            }
        }

        /// <summary>
        /// Returns the internal list itself, so a caller that changes the list changes this reward.
        /// </summary>
        public List<BaseReward> Rewards { get => _allReward; }
    }
}
