/*
 * Special bird named "Electric"; its clone is a fresh ElectricBird that takes only the new
 * coordinates, with no other state copied.
 */
using UnityEngine;

namespace BubbleBirds5.Model.Game.Birds.Special
{
    public class ElectricBird : SpecialBird
    {
        public ElectricBird() : base()
        {
        }

        public override string Name => "Electric";

        public override IGameBoardElement Clone(GameBoardPoint newCoordinates)
        {
            var bird = new ElectricBird();
            bird.Center = newCoordinates;
            return bird;
        }
    }
}
