/*
 * Event payloads for the bonus location: an energy value update, and the flower that starts a
 * resource-match animation.
 */
using BubbleBirds5.Game;

namespace BubbleBirds5.GlobalEvents
{
    public class GE_BonusLocation
    {
        public sealed class UpdateEnergy : GlobalEvent
        {
            public int energy;
        }
        
        public sealed class BonusResourceMatchAnimStart : GlobalEvent
        {
            public GameElementBase Flower;
        }
    }
}
