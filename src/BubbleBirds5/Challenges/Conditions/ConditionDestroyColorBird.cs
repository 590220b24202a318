/*
 * Challenge condition that adds up destroyed birds of one color, read from needResult.type in
 * JSON, using the count carried by each DestroyBirdColor event.
 */
using BubbleBirds5.Challenges.Logic;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Model;
using BubbleBirds5.Model.Game.Birds;
using Boomlagoon.JSON;

namespace BubbleBirds5.Challenges.Conditions
{
	public class ConditionDestroyColorBird : BaseChallengeCondition
	{
		private Color needTypeBird;
		
		public override void InitCallback()
		{
			GEvents.AddListener<GE_Game.DestroyBirdColor>(OnChangeState);
			base.InitCallback();
		}

		public override void EndCondition()
		{
			GEvents.RemoveListener<GE_Game.DestroyBirdColor>(OnChangeState);
		}
		
		public override string GetDesciption(string description)
		{
			return string.Format(description, _maxProgressValue);
		}
		
		/// <summary>
		/// The color comes from ChallengesController.GetTypeColorBird and the target from
		/// needResult.number, truncated to int; absent keys leave the fields as they were.
		/// </summary>
		protected override void ParseJSONResults(JSONObject data)
		{
			if (data.ContainsKey("needResult"))
			{
				var result = data.GetObject("needResult");
				if (result.ContainsKey("type"))
				{
					needTypeBird = ChallengesController.GetTypeColorBird(result.GetString("type"));
				}

				if (result.ContainsKey("number"))
				{
					_maxProgressValue = (int)result.GetNumber("number");
				}
			}
		}
		
		private void OnChangeState(GE_Game.DestroyBirdColor data)
		{
			// Progress grows by numberBird rather than by one, so a single event for 4 destroyed
			// birds of the color adds 4.
			if (data.typeBird == needTypeBird)
			{
				CurProgressValue += data.numberBird;
			}

			return;
		}
	}
}
