/*
 * Constants shared by the file updater, including the PlayerPrefs key under which
 * FileUpdateController stores the hour of the last check.
 */
namespace CalveVel.FileUpdater
{
    public sealed class FileUpdateConsts
    {
        // Fields
        public const string XSF_URL = "https://game-server.example/";
        public const string TIMER_KEY = "luCheckTime";
        public const int MAX_NUMBER_OF_REQS = 5;
        public const int UPDATER_EXECUTE_TIMEOUT = 0;


    }
}
