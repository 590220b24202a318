/*
 * Special bird named "Tornado"; its clone is a fresh TornadoBird that takes only the new
 * coordinates, with no other state copied.
 */
using UnityEngine;

namespace BubbleBirds5.Model.Game.Birds.Special
{
    public class TornadoBird : SpecialBird
    {
        public TornadoBird() : base()
        {
        }

        public override string Name => "Tornado";

        public override IGameBoardElement Clone(GameBoardPoint newCoordinates)
        {
            var bird = new TornadoBird();
            bird.Center = newCoordinates;
            return bird;
        }
    }
}
