/*
 * Defines user types and gender values. Anonymus and Unknown are the default values of each enum.
 */
namespace CalveVel.Users {
    public enum UserType {
        Anonymus,
        Facebook,
        Virtual
    }

    public enum GenderType {
        Unknown,
        Male,
        Female
    }
}
