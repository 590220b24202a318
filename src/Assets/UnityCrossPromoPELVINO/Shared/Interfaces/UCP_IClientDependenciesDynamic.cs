/*
 * Login-dependent values the client supplies: token, an id and a logged-in flag.
 */
namespace Assets.UnityCrossPromoPELVINO.Shared.Interfaces
{
    public interface UCP_IClientDependenciesDynamic
    {
        string AccessToken { get; }
        string IDFromCalveVel { get; }
        bool IsLogged { get; }
    }
}
