/*
 * Enforces boss placement on a game board the same way the bird nest rule does: at most one boss,
 * placed only where Center.X equals 1. A broken rule raises ValidateException. Validate has no
 * board-wide rule and returns true.
 */
using System.Collections.Generic;
using System.Linq;
using BubbleBirds5.Model.Game;
using BubbleBirds5.Model.Grid;
using BubbleBirds5.Model.Level;
using UnityEngine;

namespace BubbleBirds5.Model.Game.Validators
{
    public class BossValidator : IGameBoardValidator
    {
        public BossValidator(GameBoard board)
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
            BubbleBirds5.Model.Game.Boss.Boss currentBoss = currentElement as BubbleBirds5.Model.Game.Boss.Boss;
            BubbleBirds5.Model.Game.Boss.Boss newBoss = element as BubbleBirds5.Model.Game.Boss.Boss;

            // The count runs only when the replaced element is not itself a boss, so swapping one
            // boss for another passes. With a boss already present, placing a second one into any
            // other slot throws.
            if ( currentBoss == null )
            {
                List<IGameBoardElement> elements = Board.GetElements( true ).ToList();
                int count = elements.Count( x => x is BubbleBirds5.Model.Game.Boss.Boss );
                if ( count >= 1 )
                {
                    throw new ValidateException( string.Format( "Shouldnt to set boss most one" ) );
                }
            }

            if ( newBoss != null )
            {
                // Example: a Center.X of 1 passes, while 0 or 2 throws.
                if ( newBoss.Center.X != 1 )
                {
                    throw new ValidateException( string.Format( "Shouldnt to set boss onother row first" ) );
                }
                return true;
            }
            return true;
        }
    }
}
