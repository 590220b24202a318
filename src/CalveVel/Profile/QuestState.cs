/*
 * Quest states; compared with ConditionState, it adds closed and failed.
 */
namespace CalveVel.Profile {
	public enum QuestState {
		none,
		inProgress,
		completed,
		closed,
		failed
	}
}
