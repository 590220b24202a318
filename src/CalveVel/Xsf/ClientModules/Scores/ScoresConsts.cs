/*
 * Event key for scores messages; it has the same value as AskConfigConsts.EVENT_KEY.
 */
namespace Calvevel.Xsf.ClientModules.Scores {
	internal static class ScoresConsts {
		public const string EVENT_KEY = "event";
	}
}
