/*
 * Event key for profile messages; it has the same value as ScoresConsts.EVENT_KEY.
 */
namespace Calvevel.Xsf.ClientModules.Profile {
	internal static class ProfileConsts {
		public const string EVENT_KEY = "event";
	}
}
