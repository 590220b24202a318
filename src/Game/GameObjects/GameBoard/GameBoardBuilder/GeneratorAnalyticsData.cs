/*
 * An immutable snapshot of a level's generator state for analytics, filled by
 * GameDifficultyController.GetGeneratorAnalyticsData.
 */
namespace Game.GameObjects.GameBoard.GameBoardBuilder
{
    public struct GeneratorAnalyticsData
    {
        public readonly bool DifficultyAdoptation;
        public readonly float DefaultBase;
        /// <summary>
        /// CurrentBase is DefaultBase plus the modifier in whole domain units. For a non-editable
        /// level it equals DefaultBase.
        /// </summary>
        public readonly float CurrentBase;
        public readonly int WinChainCount;
        public readonly int LoseCount;
        public readonly int Difficulty;

        public GeneratorAnalyticsData(bool difficultyAdoptation, float defaultBase, float currentBase,
            int winChainCount,
            int loseCount, int difficulty)
        {
            DifficultyAdoptation = difficultyAdoptation;
            DefaultBase = defaultBase;
            CurrentBase = currentBase;
            WinChainCount = winChainCount;
            LoseCount = loseCount;
            Difficulty = difficulty;
        }
    }
}
