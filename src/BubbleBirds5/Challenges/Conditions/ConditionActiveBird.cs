/*
 * Challenge condition that adds up the birds reported by ActiveBirdCommonType events whose type
 * matches the one read from JSON, while subscribed between InitCallback and EndCondition.
 */
using BubbleBirds5.Challenges.Logic;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Model;
using BubbleBirds5.Model.Game.Birds;
using Boomlagoon.JSON;
using UnityEngine;

namespace BubbleBirds5.Challenges.Conditions
{
	public class ConditionActiveBird : BaseChallengeCondition
	{
		private Game.ElementType needTypeBird;
		
		public override void InitCallback()
		{
			GEvents.AddListener<GE_Game.ActiveBirdCommonType>(OnChangeState);
			base.InitCallback();
		}

		public override void EndCondition()
		{
			GEvents.RemoveListener<GE_Game.ActiveBirdCommonType>(OnChangeState);
		}
		
		public override string GetDesciption(string description)
		{
			return string.Format(description, _maxProgressValue);
		}
		
		/// <summary>
		/// Reads needResult.type into the bird type and needResult.number, cast to int, into the
		/// target; a missing key leaves that field unchanged.
		/// </summary>
		protected override void ParseJSONResults(JSONObject data)
		{
			if (data.ContainsKey("needResult"))
			{
				var result = data.GetObject("needResult");
				if (result.ContainsKey("type"))
				{
					needTypeBird = ChallengesController.GetTypeBird(result.GetString("type"));
				}

				if (result.ContainsKey("number"))
				{
					_maxProgressValue = (int)result.GetNumber("number");
				}
			}
		}
		
		private void OnChangeState(GE_Game.ActiveBirdCommonType data)
		{
			// Example: an event of the configured type with numberBird 3 raises progress by 3,
			// while events of other types add nothing.
			if (data.typeBird == needTypeBird)
			{
				CurProgressValue += data.numberBird;
			}

			return;
		}
	}
}
