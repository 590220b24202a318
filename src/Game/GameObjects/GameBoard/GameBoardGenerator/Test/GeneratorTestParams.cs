/*
 * Static generator test settings that the test-panel controls read and write. The color and
 * cluster-size defaults match ITGeneratorTestConsts.
 */
namespace Game.GameObjects.GameBoard.GameBoardGenerator.Test
{
    public sealed class GeneratorTestParams
    {
        public static int ColorsCount = 4;
        public static float DomenSize = 4f;
        public static int BaseColorSize = 4;
        public static bool MixColors = false;
        public static bool MixObstacles = false;
        public static bool SameLevel = false;
    }
}
