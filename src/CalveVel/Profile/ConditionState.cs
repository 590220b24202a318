/*
 * Three states for a condition; none is the enum's default value.
 */
namespace CalveVel.Profile {
	public enum ConditionState {
		none,
		inProgress,
		completed
	}
}
