/*
 * Fixed client settings: the web content storage path and the authorization and host URLs.
 */
namespace Assets.UnityCrossPromoPELVINO.Shared.Interfaces
{
    public interface UCP_IClientDependenciesStatic
    {
        string PathWebContentStorage { get; }
        string UrlAutorization { get; }
        string UrlUCPHost { get; }
    }
}
