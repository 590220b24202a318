/*
 * Post parameter names that LevelsSyncModule adds to each level sync request.
 */
namespace Melteria.XsfClient.Modules.LevelsSync
{
    public class Strings
    {
        public const string INFINARIO_ID_KEY = "infinario_user_id";
        public const string ANALYTIC_ID_KEY = "analytics_user_id";
        public const string PLATFORM_KEY = "platform";
        public const string UID = "uid";
        public const string VERSION = "version";
    }
}
