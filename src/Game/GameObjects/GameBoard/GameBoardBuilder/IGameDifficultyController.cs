/*
 * Initialized with a level info provider and a logger; it returns per-level board settings and
 * generator analytics data, with a getPreviousDiffMod switch.
 */
using Melteria.Logger.Logic.LogProvider;

namespace Game.GameObjects.GameBoard.GameBoardBuilder
{
    public interface IGameDifficultyController
    {
        bool IsInitialized { get; }
        void Init(ILevelInfoProvider levelInfoProvider, CustomLogProvider logger);
        void Reset();
        BoardBuliderLevelSettings GetLevelSettings(int levelNumber);
        GeneratorAnalyticsData GetGeneratorAnalyticsData(int levelNumber, bool getPreviousDiffMod);
    }
    
}
