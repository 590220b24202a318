/*
 * Reports whether applying consent ended in an error.
 */
namespace Melteria.Gdpr {
    public delegate void UserConsentApplyRequestCallback(bool isError);
}
