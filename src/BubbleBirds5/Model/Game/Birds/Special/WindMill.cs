/*
 * Special bird named "WindMill" that occupies size x7 instead of a bird's one cell; its clone is a
 * fresh WindMill that takes only the new coordinates.
 */
using Boomlagoon.JSON;
using UnityEngine;

namespace BubbleBirds5.Model.Game.Birds.Special
{
    public class WindMill : SpecialBird
    {
        public WindMill() : base()
        {
        }

        public override ElementSize Size => ElementSize.x7;

        public override string Name => "WindMill";

        public override IGameBoardElement Clone(GameBoardPoint newCoordinates)
        {
            var bird = new WindMill();
            bird.Center = newCoordinates;
            return bird;
        }
    }
}
