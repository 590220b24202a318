/*
 * Holds one lucky box entry: its reward type, amount, optional duration in seconds (a positive
 * value means temporary), relative drop weight and coin fallback value. Availability is a runtime
 * flag set by the controller before each draw and is false until then.
 */
using System;
using UnityEngine;
using BubbleBirds5.Controller.Shop;

namespace BubbleBirds5.RewardAds.Model
{
    [Serializable]
    public class DataItemRewardAds
    {
        public TypeReward type;
        public int number;
        public float seconds;

        public float percentDrop = 1;
        public int costInCoins = 1;

        private bool _IsAvaliable;
        public bool IsTemporary
        {
            get { return seconds > 0; }
        }
        public TimeSpan Timer
        {
            get { return TimeSpan.FromSeconds(seconds); }
        }

        public bool IsAvaliable
        {
            get { return _IsAvaliable; }
        }

        public void SetAvaliableReward(bool val)
        {
            _IsAvaliable = val;
        }
    }
}
