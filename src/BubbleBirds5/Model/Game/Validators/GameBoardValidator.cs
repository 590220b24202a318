/*
 * Routes board validation to per-element validators, each built once for the board given to the
 * constructor. Bird cages, bird nests and bosses go to their own validator, and every other
 * element type passes with true. Validate runs only the bird cage validator's board-wide check.
 * The sub-validators report a broken rule by throwing ValidateException, and that exception
 * propagates out of these methods.
 */
using System.ComponentModel.Design;
using BubbleBirds5.Model.Game;
using BubbleBirds5.Model.Grid;
using UnityEngine;

namespace BubbleBirds5.Model.Game.Validators
{
    public class GameBoardValidator
    {
        private BirdCageValidator _birdCageValidator = null;
        private BirdNestValidator _birdNestValidator = null;
        private BossValidator _bossValidator = null;

        public GameBoardValidator(GameBoard board)
        {
            Board = board;
            _birdCageValidator = BirdCageValidator.Create( board );
            _birdNestValidator = new BirdNestValidator( board );
            _bossValidator = new BossValidator( board );
        }

        public GameBoard Board { get; private set; }

        public bool Validate()
        {
            return _birdCageValidator.Validate();
        }

        public bool ValidateAddElement(IGameBoardElement currentElement, IGameBoardElement element)
        {
            if ( element is BirdCage )
            {
                return _birdCageValidator.ValidateAddElement( currentElement, element );
            }

            if ( element is BirdNest )
            {
                return _birdNestValidator.ValidateAddElement( currentElement, element );
            }

            // This short-circuits, so elements that are not bosses return true without calling the
            // boss validator.
            return !( element is BubbleBirds5.Model.Game.Boss.Boss ) ||  _bossValidator.ValidateAddElement( currentElement, element );
        }
    }
}
