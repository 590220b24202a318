/*
 * Base for steps that adjust a level's board before it is used. UpdateLevel runs the UpdateBoard
 * hook on the stored level and returns that same instance, changed in place.
 */
using BubbleBirds5.Logger;
using BubbleBirds5.Model.Level;
using CalveVel.Helpers.Singleton;
using Melteria.Logger.Logic.LogProvider;

namespace BubbleBirds5.Game
{
    /// <summary>
    /// Push level board to current real situation
    /// </summary>
    public abstract class LevelPreProcessor
    {

        protected LevelPreProcessor(Level level)
        {
            Level = level;
            Logger = PermanentSingleton<LoggerController>.Instance.Logger;
        }
        
        protected readonly Level Level;
        protected readonly CustomLogProvider Logger;

        public Level UpdateLevel()
        {
            UpdateBoard();
            return Level;
        }
        
        /// <summary>
        /// Does nothing by default, so a subclass that does not override it returns the level
        /// unchanged.
        /// </summary>
        protected virtual void UpdateBoard() { }
        
    }
}
