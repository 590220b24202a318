/*
 * Receives the consent status and whether consent is required.
 */
namespace Melteria.Gdpr {
    public interface IGdprConsentListener {
        void ApplyUserConsent(UserConsentStatus status, bool isUserConsentRequired);
    }
}
