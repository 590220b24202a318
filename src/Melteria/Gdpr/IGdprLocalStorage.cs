/*
 * Declares local storage for the consent status, a sync flag and a consent-required flag. Each is
 * restored through an out parameter, and Clear is also provided.
 */
namespace Melteria.Gdpr {
    public interface IGdprLocalStorage {
        void StoreUserConsent(UserConsentStatus status);
        void RestoreUserConsent(out UserConsentStatus status);
        void StoreSynchFlag(bool synch);
        void RestoreSynchFlag(out bool synch);
        void StoreIsConsentRequiredFlag(bool synch);
        void RestoreIsConsentRequiredFlag(out bool synch);
        void Clear();
    }
}
