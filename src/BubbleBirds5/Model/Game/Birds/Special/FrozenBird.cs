/*
 * Special bird named "Frozen"; its clone is a fresh FrozenBird that takes only the new
 * coordinates, with no other state copied.
 */
using UnityEngine;

namespace BubbleBirds5.Model.Game.Birds.Special
{
    public class FrozenBird : SpecialBird
    {
        public FrozenBird() : base()
        {
        }

        public override string Name => "Frozen";

        public override IGameBoardElement Clone(GameBoardPoint newCoordinates)
        {
            var bird = new FrozenBird();
            bird.Center = newCoordinates;
            return bird;
        }
    }
}
