/*
 * Challenge condition whose progress is the best star count on one level number, with both the
 * level and the target read from needResult in JSON. Stored profile progress and live GetStars
 * events can only raise it.
 */
using BubbleBirds5.Challenges.Logic;
using BubbleBirds5.Controller;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Model;
using Boomlagoon.JSON;
using UnityEngine;

namespace BubbleBirds5.Challenges.Conditions
{
	public class ConditionStarsOnLevel : BaseChallengeCondition
	{
		/// <summary>
		/// Level number from needResult.level; it is also shown as placeholder {1} in the
		/// description.
		/// </summary>
		private int needLevel;
		
		public override void InitCallback()
		{
			GEvents.AddListener<GE_Challenges.GetStars>(OnChangeState);
			base.InitCallback();
		}

		public override void EndCondition()
		{
			GEvents.RemoveListener<GE_Challenges.GetStars>(OnChangeState);
		}

		protected override void ParseJSONResults(JSONObject data)
		{
			if (data.ContainsKey("needResult"))
			{
				var result = data.GetObject("needResult");
				
				if (result.ContainsKey("level"))
				{
					needLevel = (int)result.GetNumber("level");
				}
				
				if (result.ContainsKey("number"))
				{
					_maxProgressValue = (int)result.GetNumber("number");
				}
			}
		}
		
		public override void ApplyLocalProgress()
		{
			// Reads the saved stars for needLevel from the current profile; when no progress
			// exists for that level, the value is left as it is before the base step.
			CalveVel.Profile.Progress.ILevelProgress levelProgress =
				ProfileController.Instance.Current.GetProgress().GetLevelProgress(needLevel);
			
			if (levelProgress != null && CurProgressValue < levelProgress.Stars)
			{
				CurProgressValue = levelProgress.Stars;
			}

			base.ApplyLocalProgress();
		}

		public override string GetDesciption(string description)
		{
			return string.Format(description, _maxProgressValue, needLevel);
		}
		
		/// <summary>
		/// Counts only events outside the meta game that arrive while the loaded level's number
		/// equals needLevel, taking NumberOnLevel as that level's star count.
		/// </summary>
		private void OnChangeState(GE_Challenges.GetStars data)
		{
			// Assigns rather than adds, and, as ApplyLocalProgress, only when higher, so a later
			// result with fewer stars keeps progress.
			if (!data.IsMetaGame && LevelController.Instance.CurrentLevel.LevelNumber == needLevel && CurProgressValue < data.NumberOnLevel)
			{
				CurProgressValue = data.NumberOnLevel;
			}
		}
	}
}
