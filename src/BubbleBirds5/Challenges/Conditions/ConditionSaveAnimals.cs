/*
 * Challenge condition that adds up destroyed birds whose element type lies in one range; no type
 * is read from JSON.
 */
using BubbleBirds5.Challenges.Logic;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Model.Level;

namespace BubbleBirds5.Challenges.Conditions
{
	public class ConditionSaveAnimals : BaseChallengeCondition
	{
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
		
		private void OnChangeState(GE_Game.DestroyBirdCommonType data)
		{
			// The check compares enum values, so it covers Element12, Element14 and any member
			// whose value lies between them, inclusive.
			if (data.typeBird >= Game.ElementType.Element12 && data.typeBird <= Game.ElementType.Element14)
			{
				CurProgressValue += data.numberBird;
			}
		}
	}
}
