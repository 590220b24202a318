using System.Linq;
using BubbleBirds5.Model.Grid;

namespace BubbleBirds5.Model.Game.Validators
{
    /// <summary>
    /// A board holds at most Level.MAX_BIRD_CAGES cages.
    /// </summary>
    public class BirdCageValidator : IGameBoardValidator
    {
        private BirdCageValidator(GameBoard board)
        {
            Board = board;
        }

        public GameBoard Board { get; private set; }

        public static BirdCageValidator Create(GameBoard board)
        {
            return new BirdCageValidator(board);
        }

        public bool Validate()
        {
            if (CagesCount() > Level.Level.MAX_BIRD_CAGES)
            {
                throw new ValidateException("Too many bird cages");
            }
            return true;
        }

        /// <summary>
        /// Replacing a cage keeps the count, so only a cage put over another element is counted.
        /// </summary>
        public bool ValidateAddElement(IGameBoardElement currentElement, IGameBoardElement element)
        {
            if (element is BirdCage && !(currentElement is BirdCage) && CagesCount() >= Level.Level.MAX_BIRD_CAGES)
            {
                throw new ValidateException("Too many bird cages");
            }
            return true;
        }

        private int CagesCount()
        {
            return Board.GetElements(true).Count(x => x is BirdCage);
        }
    }
}
