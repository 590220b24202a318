/*
 * Maps a quest objective type to the game element type it stands for, as an extension method
 * called as objectiveType.ConvertToElementType().
 */
using BubbleBirds5.Game;

namespace Assets.Scripts.QuestSystem
{
	public static class ObjectiveTypesToElementTypeConverter
	{
		public static ElementType ConvertToElementType(this ObjectiveTypes objectiveType)
		{
			// Default for any objective type not matched below, so such values give BirdSimple.
			ElementType elementType = ElementType.BirdSimple;

			switch (objectiveType)
			{
				case ObjectiveTypes.CollectCollorBird:
					elementType = ElementType.BirdSimple;
					break;
				case ObjectiveTypes.CollectElectroBird:
					elementType = ElementType.BirdLightning;
					break;
			}

			return elementType;
		}
	}
}
