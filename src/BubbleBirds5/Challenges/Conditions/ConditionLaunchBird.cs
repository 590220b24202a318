/*
 * Challenge condition that counts launches of one bullet type, adding one for each LaunchBird
 * event whose type matches the value parsed from needResult.type.
 */
using BubbleBirds5.Challenges.Logic;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Model;
using BubbleBirds5.Model.Game.Birds;
using Boomlagoon.JSON;
using BubbleBirds5.Game;

namespace BubbleBirds5.Challenges.Conditions
{
	public class ConditionLaunchBird : BaseChallengeCondition
	{
		private BulletType typeBird;
		
		public override void InitCallback()
		{
			GEvents.AddListener<GE_Game.LaunchBird>(OnChangeState);
			base.InitCallback();
		}

		public override void EndCondition()
		{
			GEvents.RemoveListener<GE_Game.LaunchBird>(OnChangeState);
		}
		
		public override string GetDesciption(string description)
		{
			return string.Format(description, _maxProgressValue);
		}
		
		/// <summary>
		/// needResult.type maps through ChallengesController.GetTypeBullet and needResult.number
		/// sets the target; a missing needResult leaves both at their earlier values.
		/// </summary>
		protected override void ParseJSONResults(JSONObject data)
		{
			if (data.ContainsKey("needResult"))
			{
				var result = data.GetObject("needResult");
				if (result.ContainsKey("type"))
				{
					typeBird = ChallengesController.GetTypeBullet(result.GetString("type"));
				}

				if (result.ContainsKey("number"))
				{
					_maxProgressValue = (int)result.GetNumber("number");
				}
			}
		}
		
		private void OnChangeState(GE_Game.LaunchBird data)
		{
			// Counts launches, not outcomes: each matching event adds exactly one, whatever the
			// shot does.
			if (data.type == typeBird)
			{
				CurProgressValue += 1;
			}
		}
	}
}
