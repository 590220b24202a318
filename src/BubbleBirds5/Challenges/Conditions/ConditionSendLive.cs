/*
 * Challenge condition that adds the number carried by every SendLives event to progress, with no
 * filter and no JSON fields of its own.
 */
using BubbleBirds5.Challenges.Logic;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Model;

namespace BubbleBirds5.Challenges.Conditions
{
	public class ConditionSendLive : BaseChallengeCondition
	{
		public override void InitCallback()
		{
			GEvents.AddListener<GE_Challenges.SendLives>(OnChangeState);
			base.InitCallback();
		}

		public override void EndCondition()
		{
			GEvents.RemoveListener<GE_Challenges.SendLives>(OnChangeState);
		}
		
		public override string GetDesciption(string description)
		{
			return string.Format(description, _maxProgressValue);
		}

		private void OnChangeState(GE_Challenges.SendLives data)
		{
			CurProgressValue += data.number;
		}
	}
}
