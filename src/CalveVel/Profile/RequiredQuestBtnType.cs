/*
 * Buttons a quest may require: none, which is the default, or shareFB.
 */
namespace CalveVel.Profile {
	public enum RequiredQuestBtnType {
		none,
		shareFB
	}
}
