/*
 * Takes the initial response text and an error that defaults to null, together with the callback.
 */
namespace Melteria.Gdpr {
    public interface IGdprResponseHandler {
        void ProcessInitialResponse(InitialRequestCallback callback, string response, string error = null);
    }
}
