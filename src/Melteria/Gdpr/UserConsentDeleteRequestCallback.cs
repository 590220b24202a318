/*
 * Reports whether deleting consent ended in an error.
 */
namespace Melteria.Gdpr {
    public delegate void UserConsentDeleteRequestCallback(bool isError);
}
