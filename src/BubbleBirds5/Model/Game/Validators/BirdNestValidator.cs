/*
 * Checks where a bird nest may be placed on a game board, and reports a broken rule by throwing
 * ValidateException rather than returning false. ValidateAddElement allows at most one nest on the
 * board and rejects any nest whose Center.X is 0. Validate has no board-wide check and returns
 * true.
 */
using System.Collections.Generic;
using System.Linq;
using BubbleBirds5.Model.Game;
using BubbleBirds5.Model.Grid;
using BubbleBirds5.Model.Level;
using UnityEngine;

namespace BubbleBirds5.Model.Game.Validators
{
    public class BirdNestValidator : IGameBoardValidator
    {
        public BirdNestValidator(GameBoard board)
        {
            Board = board;
        }

        public GameBoard Board { get; private set; }

        public bool Validate()
        {
            return true;
        }

        public bool ValidateAddElement(IGameBoardElement currentElement, IGameBoardElement element)
        {
            BirdNest currentBirdNest = currentElement as BirdNest;
            BirdNest newBirdNest = element as BirdNest;

            // When the slot being filled does not already hold a nest, any nest already on the
            // board would make this one a second. Replacing a nest with a nest skips the count.
            if ( currentBirdNest == null )
            {
                List<IGameBoardElement> elements = Board.GetElements( true ).ToList();
                int count = elements.Count( x => x is BirdNest );
                if ( count >= 1 )
                {
                    throw new ValidateException( string.Format( "Shouldnt to set birdnest most one" ) );
                }
            }

            if ( newBirdNest != null )
            {
                if ( newBirdNest.Center.X == 0 )
                {
                    throw new ValidateException( string.Format( "Shouldnt to set birdnest to first and last row" ) );
                }
                return true;
            }
            return true;
        }
    }
}
