/*
 * Consent states; Undefined is the enum's default value.
 */
namespace Melteria.Gdpr {
    public enum UserConsentStatus {
        Undefined,
        Approved,
        Declined
    }
}
