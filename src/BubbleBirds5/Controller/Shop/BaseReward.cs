/*
 * Describes one reward as a type plus either a count or a duration, with conversions to and from
 * JSON and strings for analytics. A positive timerSec makes the reward temporary, and the
 * analytics strings then report the duration instead of the count. The timer property exposes the
 * same seconds as a TimeSpan. Reward names and icon names are resolved through
 * RewardApplyController. RewardShowParams carries the display options read by BaseRewardView.
 */
using System;
using Boomlagoon.JSON;
using CalveVel.Helpers.Http;
using CalveVel.Helpers.Network;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.Time;
using UnityEngine;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Shop;
using BubbleBirds5.View.Helpers;
using I2.Loc;
using BubbleBirds5.Settings;
using BubbleBirds5.View.Game;
using BubbleBirds5.Logger;
using Melteria.Logger.Logic.LogProvider;

namespace BubbleBirds5.Controller.Shop
{
    [System.Serializable]
    public sealed class BaseReward
    {
        public TypeReward type;
        public int number;
        /// <summary>
        /// Seconds of a temporary reward. Zero or a negative value means the reward is counted by
        /// number instead.
        /// </summary>
        public double timerSec;
        
        public BaseReward()
        {
            
        }
        public BaseReward(JSONObject data)
        {
            ParseJSONReward(data);
        }
        public BaseReward(TypeReward needType, int needNumber)
        {
            type = needType;
            number = needNumber;
        }
        /// <summary>
        /// Stores the duration through the timer property, so timerSec keeps fractional seconds.
        /// </summary>
        public BaseReward(TypeReward needType,TimeSpan setTimer)
        {
            type = needType;
            timer = setTimer;
        }
        public string AnalyticInfoReward
        {
            get
            {
                // For example, number 5 gives "5 <type>", and timerSec 3600 gives "01:00:00
                // <type>" from TimeSpan formatting.
                string additional = !IsTemporary ? number.ToString() : timer.ToString();
                return string.Format("{0} {1}", additional, type.ToString());
            }
        }
        public string AnalyticInfoNumberReward
        {
            get
            {
                string additional = !IsTemporary ? number.ToString() : timer.ToString();
                return string.Format("{0}", additional);
            }
        }
        public TimeSpan timer
        {
            get { return TimeSpan.FromSeconds(timerSec); }
            set { timerSec = value.TotalSeconds; }
        }
        public string Name
        {
            get { return RewardApplyController.GetNameReward(type); }
        }
        public string IconName
        {
            get { return PermanentSingleton<RewardApplyController>.Instance.GetNameIconForReward(this.type); }
        }
        public bool IsTemporary
        {
            get { return timer.TotalSeconds > 0; }
        }
        public BaseReward Copy()
        {
            // Copies the three fields into a new object, so Equals holds between a reward and its
            // copy.
            BaseReward reward = new BaseReward();
            reward.type = type;
            reward.number = number;
            reward.timerSec = timerSec;
            return reward;
        }
        
        public void ParseJSONReward(JSONObject data)
        {
            // Keys missing from data leave the current field values unchanged. "timer" is cast to
            // int, so 90.7 is stored as 90.
            string typeReward = string.Empty;
            if (data.ContainsKey("typeReward"))
            {
                typeReward = data.GetString("typeReward");
                type = PermanentSingleton<RewardApplyController>.Instance.GetTypeReward(typeReward);
            }
            if (data.ContainsKey("number"))
            {
                number = (int)data.GetNumber("number");
            }
            if (data.ContainsKey("timer"))
            {
                timerSec = (int)data.GetNumber("timer");
            }
        }

        public JSONObject ToJSON()
        {
            // Values are written as strings, with timer truncated to whole seconds.
            JSONObject obj = new JSONObject();
            obj.Add("typeReward", type.ToString());
            obj.Add("number", number.ToString());
            obj.Add("timer", ((int)timerSec).ToString());
            return obj;
        }

        public override bool Equals(object obj) 
        {
            // Seconds are compared after truncation, so 10.4 and 10.9 are equal. A null or
            // non-BaseReward argument gives false.
            var p = obj as BaseReward;
            if ((object)p != null && this.type == p.type && this.number == p.number && (int)this.timerSec == (int)p.timerSec)
                return true;
            else
                return false;
        }
    }

    /// <summary>
    /// Defaults: full format on two lines, with durations shown as a timer rather than in hours.
    /// </summary>
    [System.Serializable]
    public class RewardShowParams
    {
        public bool timeInHours = false;
        public bool InLine = false;
        public ShowRewardFormat showFormat = ShowRewardFormat.full;
        
    }
}
