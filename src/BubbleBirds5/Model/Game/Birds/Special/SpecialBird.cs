/*
 * Base for named special birds; Name is empty unless a subclass overrides it.
 */
using Boomlagoon.JSON;

namespace BubbleBirds5.Model.Game.Birds.Special
{
    public class SpecialBird : Bird
    {
        public SpecialBird() : base()
        {
        }

        public virtual string Name
        {
            get { return string.Empty; }
        }
    }
}
