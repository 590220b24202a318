/*
 * Shows a reward's icon and a label: a formatted timer for temporary rewards, otherwise the plain
 * count.
 */
using BubbleBirds5.Controller.Shop;
using UnityEngine;
using CalveVel.Helpers.Time;

namespace BubbleBirds5.View.DailyBonus
{
    /// <summary>
    /// Класс отображения награды ежедневного бонуса
    /// </summary>
    public class DailyBonuseAwardView : MonoBehaviour 
    {
        [SerializeField] private UILabel _lbAward;
        [SerializeField] private UISprite _iconAward;

        public void Init(BaseReward reward)
        {
            if (reward.IsTemporary == true)
            {
                // Temporary rewards show a duration built from timerSec instead of a count.
                _lbAward.text = string.Format("{0}", TimeManager.GetStringTimer(reward.timerSec, 2));
            }
            else
            {
                _lbAward.text = string.Format("{0}", reward.number);
            }
            _iconAward.spriteName = reward.IconName;
            // Marks the sprite as changed so the new sprite name is redrawn.
            _iconAward.MarkAsChanged ();
        }
    }
}
