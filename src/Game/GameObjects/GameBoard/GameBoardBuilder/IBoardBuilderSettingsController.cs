/*
 * Initialized with a CustomLogProvider; it then returns BoardBuliderLevelSettings by level id and
 * reports whether a level number is editable.
 */
using BubbleBirds5.Model.Level;
using Melteria.Logger.Logic.LogProvider;

namespace Game.GameObjects.GameBoard.GameBoardBuilder
{
    public interface IBoardBuilderSettingsController
    {
        void Init(CustomLogProvider logger);
        bool IsInitialized { get; }
        BoardBuliderLevelSettings GetLevelSettings(int levelId);
        bool IsLevelEditable(int levelNumber);
    }
}
