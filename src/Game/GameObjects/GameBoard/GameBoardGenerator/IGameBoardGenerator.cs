/*
 * Maps board points to colors from a per-point element pattern, coordinate bounds, the available
 * colors and domenSize.
 */
using System.Collections.Generic;
using BubbleBirds5.Game;
using BubbleBirds5.Model.Game;
using BubbleBirds5.Model.Game.Birds;

namespace Game.GameObjects.GameBoard.GameBoardGenerator
{
    public interface IGameBoardGenerator
    {
        void Init();
        Dictionary<GameBoardPoint, Color> CreateRandomBoard(Dictionary<GameBoardPoint, ElementType> levelPattern, int xMin, int xMax, int yMin, int yMax, Color[] availableColors, float domenSize);
    }
}
