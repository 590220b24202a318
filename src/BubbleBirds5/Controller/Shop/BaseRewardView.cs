/*
 * Displays one BaseReward as a label and an icon. SetReward stores the reward and the display
 * options, then calls Refresh, which writes the formatted text and the icon sprite name. Either
 * widget may be left unassigned.
 */
using UnityEngine;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.Time;
using I2.Loc;

namespace BubbleBirds5.Controller.Shop
{
    public sealed class BaseRewardView : MonoBehaviour
    {
        [SerializeField]
        UILabel _lbInfoReward;
        [SerializeField]
        UISprite _iconReward;
        [SerializeField]
        RewardShowParams _paramsShow;

        BaseReward _curReward;

        public void SetReward(BaseReward reward, RewardShowParams paramsShow = null)
        {
            // Passed options replace the inspector ones. When none are passed, the inspector
            // options are kept, and a new RewardShowParams is created only if there were none, so
            // GetInfo never reads a null options object.
            if (paramsShow!=null)
            {
                _paramsShow = paramsShow;
            }
            else if (_paramsShow == null)
            {
                _paramsShow = new RewardShowParams();
            }

            _curReward = reward;
            Refresh();
        }

        public void Refresh()
        {
            // Does nothing until SetReward has supplied a reward.
            if (_curReward != null)
            {
                if (_lbInfoReward != null)
                {
                    _lbInfoReward.text = GetInfo();
                }
                if (_iconReward != null)
                {
                    _iconReward.spriteName = _curReward.IconName;
                }
            }
        }

        string GetInfo()
        {
            switch (_paramsShow.showFormat)
            {
                case ShowRewardFormat.full:
                    // For example, count 5 named "Coins" gives "5\nCoins", or "5 Coins" when
                    // InLine is set.
                    return string.Format("{0}{1}{2}", ValueReward(_curReward), 
                        !_paramsShow.InLine ? "\n" : " ", _curReward.Name);
                case ShowRewardFormat.onlyCount:
                    return ValueReward(_curReward);
                case ShowRewardFormat.onlyName:
                    return _curReward.Name;
            }
            // Any other format value yields an empty label.
            return string.Empty;
        }

        string ValueReward(BaseReward reward)
        {
            if (reward.IsTemporary)
            {
                // With timeInHours set, TotalHours is shown, so 5400 s reads as 1.5 followed by
                // the localized hours word. Otherwise the seconds go to
                // TimeManager.GetStringTimer.
                if (_paramsShow.timeInHours)
                {
                    return string.Format("{0} {1}", reward.timer.TotalHours,
                        ScriptLocalization.Get("Common/Hours"));
                }
                return CalveVel.Helpers.Time.TimeManager.GetStringTimer(reward.timerSec);
            }
            else
            {
                return _curReward.number.ToString();
            }
        }
    }
}
