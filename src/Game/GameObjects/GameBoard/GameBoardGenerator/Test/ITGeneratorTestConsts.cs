/*
 * Defaults for the generator test fields, plus the six test colors whose count caps the
 * color-count input.
 */
using BubbleBirds5.Model.Game.Birds;

namespace Game.GameObjects.GameBoard.GameBoardGenerator.Test
{
    public sealed class ITGeneratorTestConsts
    {
		public const float DEFAULT_DOMEN_SIZE = 4f;
		public const int DEFAULT_COLORS_COUNT = 4;

		public static Color[] Colors = new Color[] { Color.Red, Color.Yellow, Color.Blue, Color.Green, Color.Orange, Color.Pink };
    }
}
