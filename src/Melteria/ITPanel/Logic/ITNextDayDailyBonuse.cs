/*
 * A debug button, available only while a daily bonus controller exists, that calls its TestNextDay
 * hook.
 */
using BubbleBirds5.Controller.DailyBonus;
using CalveVel.Helpers.Singleton;

namespace Melteria.ITPanel.Logic
{
    public class ITNextDayDailyBonuse : ITButton
    {
        public ITNextDayDailyBonuse(string label)
        {
            Label = label;
        }

        public override bool IsAvaliable
        {
            get { return Singleton<DailyBonusController>.Exist; }
        }

        protected override void OnClick()
        {
            Singleton<DailyBonusController>.Instance.TestNextDay();
        }
    }
}
