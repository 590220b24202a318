/*
 * Challenge condition that adds up destroyed birds of one element type from DestroyBirdCommonType
 * events. Both the type and the target come from the needResult object in JSON.
 */
using BubbleBirds5.Challenges.Logic;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Model;
using BubbleBirds5.Model.Game.Birds;
using Boomlagoon.JSON;
using UnityEngine;

namespace BubbleBirds5.Challenges.Conditions
{
	public class ConditionDestroyTypeBird : BaseChallengeCondition
	{
		private Game.ElementType needTypeBird;
		
		public override void InitCallback()
		{
			GEvents.AddListener<GE_Game.DestroyBirdCommonType>(OnChangeState);
			base.InitCallback();
		}

		public override void EndCondition()
		{
			GEvents.RemoveListener<GE_Game.DestroyBirdCommonType>(OnChangeState);
		}
		
		public override string GetDesciption(string description)
		{
			return string.Format(description, _maxProgressValue);
		}
		
		/// <summary>
		/// Uses the same GetTypeBird mapping as ConditionActiveBird, so the same type strings work
		/// for both conditions.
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
		
		private void OnChangeState(GE_Game.DestroyBirdCommonType data)
		{
			// Only the configured type counts; with a target of 50, ten events of 5 matching birds
			// each reach it.
			if (data.typeBird == needTypeBird)
			{
				CurProgressValue += data.numberBird;
			}
			return;
		}
	}
}
