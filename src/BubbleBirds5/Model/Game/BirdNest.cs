/*
 * Board element for a one-cell nest with no state of its own; its clones copy the ID and take
 * either the current center or the new coordinates.
 */
using Boomlagoon.JSON;

namespace BubbleBirds5.Model.Game
{
    public class BirdNest : GameBoardElementBase
    {
        public BirdNest()
        {
        }

        public override ElementSize Size
        {
            get { return ElementSize.x1; }
        }

      
        public override IGameBoardElement Clone()
        {
            var boad = new BirdNest();
            boad.Center = Center;
            boad.ID = ID;

            return boad;
        }
        
        public override IGameBoardElement Clone(GameBoardPoint newCoordinates)
        {
            var boad = new BirdNest();
            boad.Center = newCoordinates;
            boad.ID = ID;

            return boad;
        }
    }
}
