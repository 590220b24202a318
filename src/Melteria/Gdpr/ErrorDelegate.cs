/*
 * Callback carrying an error message as a string.
 */
namespace Melteria.Gdpr {
    public delegate void ErrorDelegate(string error);
}
