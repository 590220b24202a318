/*
 * Challenge condition that counts won rounds of one level goal type read from JSON. Each
 * EndRoundGame event that is a win of that type adds one; lost rounds and other types add nothing.
 */
using BubbleBirds5.Challenges.Logic;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Model.Level;
using Boomlagoon.JSON;

namespace BubbleBirds5.Challenges.Conditions
{
	public class ConditionCompletedTypeLevel : BaseChallengeCondition
	{
		private LevelGoal typeLevel;
		
		public override void InitCallback()
		{
			GEvents.AddListener<GE_Game.EndRoundGame>(OnChangeState);
			base.InitCallback();
		}

		public override void EndCondition()
		{
			GEvents.RemoveListener<GE_Game.EndRoundGame>(OnChangeState);
		}
		
		public override string GetDesciption(string description)
		{
			return string.Format(description, _maxProgressValue);
		}
		
		/// <summary>
		/// needResult.type is turned into a LevelGoal through ChallengesController.GetTypeLevel; a
		/// missing key leaves the field at its default.
		/// </summary>
		protected override void ParseJSONResults(JSONObject data)
		{
			if (data.ContainsKey("needResult"))
			{
				var result = data.GetObject("needResult");
				if (result.ContainsKey("type"))
				{
					typeLevel = ChallengesController.GetTypeLevel(result.GetString("type"));
				}

				if (result.ContainsKey("number"))
				{
					_maxProgressValue = (int)result.GetNumber("number");
				}
			}
		}
		
		private void OnChangeState(GE_Game.EndRoundGame data)
		{
			if (data.isWin && data.type == typeLevel)
			{
				CurProgressValue += 1;
			}
		}
	}
}
