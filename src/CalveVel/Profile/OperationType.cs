/*
 * Three kinds of change; SetValue is the enum's default value.
 */
namespace CalveVel.Profile {
	public enum OperationType {
		SetValue,
		AddValue,
		AddProperty
	}
}
