/*
 * Holds the chest list parsed from the bonus reward JSON, where each chest has a resource
 * threshold and a reward list, and answers threshold and reward queries by chest index. The nested
 * settings class does the parsing. The outer class exposes the largest threshold and caches the
 * rewards found by the last CheckForReward call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BubbleBirds5.Controller.Shop;
using Boomlagoon.JSON;
using UnityEngine;
using CalveVel.Helpers.XSF;

namespace BubbleBirds5.BonusLocation.Logic
{
    public sealed class BonusRewardController : IBonusRewardController
    {
        private readonly BonusChestSettings _settings;

        public BonusRewardController(JSONObject jsonSettings)
        {
            _settings = new BonusChestSettings(jsonSettings);
            MaxResourceCount = _settings == null ? 0 : _settings.MaxResourceCount;
        }

        private class Chest
        {
            public int ResourceCount;
            public List<BaseReward> Rewards;
        }

        private class BonusChestSettings
        {
            private const string REWARDS = "Rewards";
            private const string RESOURCE_COUNT = "ResourceCount";

            private readonly List<Chest> _chests;

            public BonusChestSettings(JSONObject jsonObject)
            {
                _chests = new List<Chest>();
                // A missing Chests key logs a warning and leaves an empty list, so CountChests and
                // MaxResourceCount are both 0.
                if (jsonObject.ContainsKey("Chests"))
                {
                    foreach (var jValue in jsonObject.GetArray("Chests"))
                    {
                        _chests.Add(ParseChest(jValue.Obj));
                    }
                }
                else
                {
                    Debug.LogWarningFormat("[BonusChestSettings Parsing] JsonObject doesn't contain key Chests");
                }
            }

            private Chest ParseChest(JSONObject jsonObject)
            {
                var chest = new Chest();
                // A missing ResourceCount keeps the default of 0, which makes the chest claimable
                // with no items collected.
                if (jsonObject.ContainsKey(RESOURCE_COUNT))
                {
                    // The JSON number is cast to int, dropping any fraction.
                    chest.ResourceCount = (int)jsonObject.GetNumber(RESOURCE_COUNT);
                }
                else
                {
                    Debug.LogWarningFormat("[BonusChestSettings Parsing] JsonObject doesn't contain key {0}", RESOURCE_COUNT);
                }

                // A missing Rewards key leaves Rewards null, so a chest that has been reached
                // yields null rewards.
                if (jsonObject.ContainsKey(REWARDS))
                {
                    var jReward = jsonObject.GetArray(REWARDS);
                    chest.Rewards = BaseRewardExtended.CreateRewards(jReward);
                }
                else
                {
                    Debug.LogWarningFormat("[BonusChestSettings Parsing] JsonObject doesn't contain key Reward");
                }
                return chest;
            }

            public int MaxResourceCount
            {
                get
                {
                    return _chests.Count <= 0 ? 0 : _chests.Max(r => r.ResourceCount);
                }
            }

            public int CountChests
            {
                get { return _chests.Count; }
            }

            /// <summary>
            /// A negative index gives 0, which serves as the lower bound for the first chest. An
            /// index past the end is clamped to the last chest, so with 3 chests index 5 reads
            /// chest 2's count.
            /// </summary>
            public int GetResourceCountByChest(int index)
            {
                if (index < 0)
                {
                    return 0;
                }

                if (index >= _chests.Count)
                {
                    index = _chests.Count - 1;
                }
                return _chests.Count <= index
                    ? 0
                    : _chests[index].ResourceCount;
            }

            /// <summary>
            /// Unlike the threshold lookup, an index past the end returns null instead of being
            /// clamped.
            /// </summary>
            public Chest GetChest(int index)
            {
                return index >= _chests.Count
                    ? null
                    : _chests[index];
            }
        }

        public int MaxResourceCount { get; private set; }

        public List<BaseReward> AvailableRewards { get; private set; }

        public int CountChests { get { return _settings.CountChests; } }

        public int GetResourceCountByChest(int index)
        {
            return _settings.GetResourceCountByChest(index);
        }

        /// <summary>
        /// Must be called before AvailableRewards is read, because that property only holds the
        /// last result.
        /// </summary>
        public void CheckForReward(int resourceCount, int currentChest)
        {
            AvailableRewards = GetAvailableReward(resourceCount, currentChest);
        }

        private List<BaseReward> GetAvailableReward(int resourceCount, int currentChest)
        {
            var chest = _settings.GetChest(currentChest);

            // Rewards are returned only when the chest exists and the collected count has reached
            // its threshold. With a threshold of 25, 24 items yield null and 25 yield the chest's
            // rewards.
            return chest == null || chest.ResourceCount > resourceCount
                ? null
                : chest.Rewards;
        }
    }
}
