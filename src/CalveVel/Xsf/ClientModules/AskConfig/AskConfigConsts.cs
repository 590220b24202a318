/*
 * Holds string keys for config requests: event, platform, two kinds of user id, uid and version,
 * plus an application id constant. Since these are const, callers compile the values in.
 */
namespace Calvevel.Xsf.ClientModules.AskConfig {
	internal static class AskConfigConsts {
		public const string APPLICATION_ID = "YOUR_APPLICATION_ID";

		public const string EVENT_KEY = "event";
		public const string PLATFORM_KEY = "platform";
		public const string ANALYTICS_ID_KEY = "analytics_user_id";
		public const string INFINARIO_ID_KEY = "infinario_user_id";
		public const string UID_KEY = "uid";
		public const string VERSION_KEY = "version";
	}
}
