/*
 * Special bird named "Spike"; its clone is a fresh SpikeBird that takes only the new coordinates,
 * with no other state copied.
 */
using UnityEngine;

namespace BubbleBirds5.Model.Game.Birds.Special
{
    public class SpikeBird : SpecialBird
    {
        public SpikeBird() : base()
        {
        }

        public override string Name => "Spike";

        public override IGameBoardElement Clone(GameBoardPoint newCoordinates)
        {
            var bird = new SpikeBird();
            bird.Center = newCoordinates;
            return bird;
        }
    }
}
