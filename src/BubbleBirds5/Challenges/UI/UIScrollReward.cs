/*
 * Lists the rewards of one challenge condition. Init stores the condition and rebuilds the cells
 * from its Rewards, and SetStateGetReward passes the highlight state to every existing cell.
 */
using BubbleBirds5.Challenges.Logic;
using BubbleBirds5.Controller.Shop;
using System.Collections.Generic;
using UnityEngine;

namespace BubbleBirds5.Challenges.UI
{
    public class UIScrollReward : UIBaseScroll<UIReward, BaseReward>
    {
        BaseChallengeCondition _condition;

        protected override List<BaseReward> Data
        {
            get
            {                
                // _condition is unset until Init, so Data must only be read after it.
                return _condition.Rewards;
            }
        }

        public void Init(BaseChallengeCondition condition)
        {
            _condition = condition;
            UpdateScroll();
        }

        public void SetStateGetReward(bool val)
        {
            for (int i = 0; i < scrollButtons.Count; i++)
            {
                scrollButtons[i].SetStateGetAward(val);
            }
        }
    }
}
