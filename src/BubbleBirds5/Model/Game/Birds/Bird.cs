/*
 * Base bird element whose size is one cell unless a subclass overrides it.
 */
using Boomlagoon.JSON;

namespace BubbleBirds5.Model.Game.Birds
{
    public class Bird : GameBoardElementBase
    {
        public Bird()
        {
        }

        public override ElementSize Size
        {
            get { return ElementSize.x1; }
        }
    }
}
