/*
 * Delivers the initial response data together with an error flag.
 */
namespace Melteria.Gdpr {
    public delegate void InitialRequestCallback(InitialRequestResponseData data, bool isError);
}
