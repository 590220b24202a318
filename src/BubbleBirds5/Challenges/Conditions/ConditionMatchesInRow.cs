/*
 * Challenge condition whose progress is the longest run of consecutive matching shots within one
 * round, not a running total.
 */
using BubbleBirds5.Challenges.Logic;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Model.Level;
using Boomlagoon.JSON;

namespace BubbleBirds5.Challenges.Conditions
{
	public class ConditionMatchesInRow : BaseChallengeCondition
	{
		/// <summary>
		/// Length of the current run; it is cleared at round start, at round end and by any shot
		/// without a match.
		/// </summary>
		private int curMathLenght;
		
		public override void InitCallback()
		{
			GEvents.AddListener<GE_Game.EndShoot>(OnChangeState);
			GEvents.AddListener<GE_Game.StartRoundGame>(StartRoundGame);
			GEvents.AddListener<GE_Game.EndRoundGame>(EndRoundGame);
			base.InitCallback();
		}

		public override void EndCondition()
		{
			GEvents.RemoveListener<GE_Game.EndShoot>(OnChangeState);
			GEvents.RemoveListener<GE_Game.StartRoundGame>(StartRoundGame);
			GEvents.RemoveListener<GE_Game.EndRoundGame>(EndRoundGame);
		}

		public override string GetDesciption(string description)
		{
			return string.Format(description, _maxProgressValue);
		}
		
		private void StartRoundGame(GE_Game.StartRoundGame param)
		{
			curMathLenght = 0;
		}
		
		private void EndRoundGame(GE_Game.EndRoundGame param)
		{
			curMathLenght = 0;
		}
		
		/// <summary>
		/// Progress only rises to a new best: shots match, match, miss, match, match, match give
		/// runs of 1, 2, 0, 1, 2, 3, so progress becomes 3 if it was lower.
		/// </summary>
		private void OnChangeState(GE_Game.EndShoot data)
		{
			if (data.isMatchBird)
			{
				curMathLenght++;
				if(CurProgressValue < curMathLenght)
					CurProgressValue = curMathLenght;
			}
			else
			{
				curMathLenght = 0;
			}
		}
	}
}
