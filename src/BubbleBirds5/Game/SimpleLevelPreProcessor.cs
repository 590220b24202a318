/*
 * Pre-processor that keeps the base no-op board update and returns the level unchanged.
 */
using BubbleBirds5.Model.Level;

namespace BubbleBirds5.Game
{
    public class SimpleLevelPreProcessor : LevelPreProcessor
    {
        public SimpleLevelPreProcessor(Level level) :
            base(level)
        {

        }
    }
}
