/*
 * Challenge condition that counts stars won outside the meta game, with each GetStars event adding
 * its delta to progress.
 */
using BubbleBirds5.Challenges.Logic;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Model;

namespace BubbleBirds5.Challenges.Conditions
{
	public class ConditionAllStars : BaseChallengeCondition
	{
		public override void InitCallback()
		{
			GEvents.AddListener<GE_Challenges.GetStars>(OnChangeState);
			base.InitCallback();
		}

		public override void EndCondition()
		{
			GEvents.RemoveListener<GE_Challenges.GetStars>(OnChangeState);
		}
		
		public override string GetDesciption(string description)
		{
			return string.Format(description, _maxProgressValue);
		}
		
		/// <summary>
		/// Raises progress to the star total stored in LocationDataBase before the base step and
		/// never lowers it: progress 10 with a total of 14 gives 14, while progress 20 stays 20.
		/// </summary>
		public override void ApplyLocalProgress()
		{
			var data = Assets.Scripts.CardsScreen.DataBase.LocationDataBase.Instance.TotalStars();

			if (CurProgressValue < data)
			{
				CurProgressValue = data;
			}

			base.ApplyLocalProgress();
		}

		private void OnChangeState(GE_Challenges.GetStars data)
		{
			if (!data.IsMetaGame)
				CurProgressValue += data.NumberDeltaStars;																			
		}
	}
}
