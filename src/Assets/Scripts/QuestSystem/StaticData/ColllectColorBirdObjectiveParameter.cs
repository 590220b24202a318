/*
 * Objective definition for collecting birds of one color. The type is fixed to CollectCollorBird,
 * and the extra parameter is BirdColor instead of the ID.
 */
using BubbleBirds5.Model.Game.Birds;

namespace Assets.Scripts.QuestSystem.StaticData
{
	public class ColllectColorBirdObjectiveParameter : BaseObjectiveParameter
	{
		public Color BirdColor;

		public ColllectColorBirdObjectiveParameter()
		{
			ObjectiveType = ObjectiveTypes.CollectCollorBird;
		}

		public override ObjectiveTypes GeObjectiveTypes()
		{
			return ObjectiveTypes.CollectCollorBird;
		}

		public override object GetAdditionalParameters()
		{
			return BirdColor;
		}
	}
}
