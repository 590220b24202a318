/*
 * Callback carrying a successful response as a string.
 */
namespace Melteria.Gdpr {
    public delegate void SuccessDelegate(string response);
}
