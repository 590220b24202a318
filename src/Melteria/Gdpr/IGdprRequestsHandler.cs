/*
 * Declares internal request steps: an initial request, applying the current consent status, and
 * deleting consent. Each reports through its own callback delegate.
 */
namespace Melteria.Gdpr {
    internal interface IGdprRequestsHandler {
        void ProcessInitialRequest(InitialRequestCallback requestCallback);
        void ProcessUserConsentApplyRequest(UserConsentStatus currentConsentStatus, UserConsentApplyRequestCallback requestCallback);
        void ProcessUserConsentDeleteRequest(UserConsentDeleteRequestCallback requestCallback);
    }
}
