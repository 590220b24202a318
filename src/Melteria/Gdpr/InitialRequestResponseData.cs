namespace Melteria.Gdpr {
    /// <summary>
    /// The server's answer to the first check: the recorded consent, whether it must be asked,
    /// and the popup text.
    /// </summary>
    public class InitialRequestResponseData {
        public InitialRequestResponseData(UserConsentStatus userConsent, bool isConsentRequired, IGdprViewData viewData) {
            UserConsent = userConsent;
            IsConsentRequired = isConsentRequired;
            ViewData = viewData;
        }

        public UserConsentStatus UserConsent { get; private set; }
        public bool IsConsentRequired { get; private set; }
        public IGdprViewData ViewData { get; private set; }
    }
}
