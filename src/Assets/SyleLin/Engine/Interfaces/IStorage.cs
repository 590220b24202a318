/*
 * Declares persistence for one analytics session: a start time with properties, an end time with
 * properties, and a last-tick time. Each pair is saved with one call and read back through
 * separate getters.
 */
namespace Assets.SyleLin.Engine.Interfaces
{
    public interface IStorage
    {
        #region Session Start
        void SaveSessionStart(double timestamp, string properties);
        double GetSessionStartTimestamp();
        string GetSessionStartProperties();
        #endregion

        #region Session End
        void SaveSessionEnd(double timestamp, string properties);
        double GetSessionEndTimestamp();
        string GetSessionEndProperties();
        #endregion

        #region Session Tick

        void SaveSessionTick(double timestamp);
        double GetSessionTick();
        #endregion
    }

    
}
