/*
 * Challenge condition that counts paid lucky box plays, adding one for each PlayLuckyBox event
 * that is not free.
 */
using BubbleBirds5.Challenges.Logic;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Model.Level;
using Boomlagoon.JSON;

namespace BubbleBirds5.Challenges.Conditions
{
	public class ConditionLuckyBox : BaseChallengeCondition
	{
		public override void InitCallback()
		{
			GEvents.AddListener<GE_Challenges.PlayLuckyBox>(OnChangeState);
			base.InitCallback();
		}

		public override void EndCondition()
		{
			GEvents.RemoveListener<GE_Challenges.PlayLuckyBox>(OnChangeState);
		}
		
		/// <summary>
		/// There is no JSON override here, so the target placed in {0} is whatever the base class
		/// set.
		/// </summary>
		public override string GetDesciption(string description)
		{
			return string.Format(description, _maxProgressValue);
		}
		
		private void OnChangeState(GE_Challenges.PlayLuckyBox data)
		{
			if (!data.isFree)
			{
				CurProgressValue += 1;
			}
		}
	}
}
