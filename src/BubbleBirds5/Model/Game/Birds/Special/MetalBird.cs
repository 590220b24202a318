/*
 * Special bird named "Metal"; its clone is a fresh MetalBird that takes only the new coordinates,
 * with no other state copied.
 */
using UnityEngine;

namespace BubbleBirds5.Model.Game.Birds.Special
{
    public class MetalBird : SpecialBird
    {
        public MetalBird() : base()
        {
        }

        public override string Name => "Metal";

        public override IGameBoardElement Clone(GameBoardPoint newCoordinates)
        {
            var bird = new MetalBird();
            bird.Center = newCoordinates;
            return bird;
        }
    }
}
