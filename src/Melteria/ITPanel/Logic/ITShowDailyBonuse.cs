/*
 * A debug button, available only while a daily bonus controller exists, that shows the daily bonus
 * through its test hook and then hides the panel.
 */
using BubbleBirds5.Controller.DailyBonus;
using CalveVel.Helpers.Singleton;

namespace Melteria.ITPanel.Logic
{
	public class ITShowDailyBonuse : ITButton
	{
		public ITShowDailyBonuse(string label)
		{
			Label = label;
		}

		public override bool IsAvaliable
		{
			get { return Singleton<DailyBonusController>.Exist; }
		}

		protected override void OnClick()
		{
			Singleton<DailyBonusController>.Instance.TestShowDaily();
			HideGroupView();
		}
	}
}
