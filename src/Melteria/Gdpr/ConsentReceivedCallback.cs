/*
 * Callback reporting, as a bool, whether the user gave consent.
 */
namespace Melteria.Gdpr {
    public delegate void ConsentReceivedCallback(bool userConsent);
}
