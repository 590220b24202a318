/*
 * Reports the last and the current level numbers as ints.
 */
namespace Game.GameObjects.GameBoard.GameBoardBuilder
{
    public interface ILevelInfoProvider
    {
        int GetLastLevelNumber();
        int GetCurrentLevelNumber();        
    }
}
