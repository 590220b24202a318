/*
 * Extends IAuthProvider with Load, an IsAuthorized flag, SaveAuth (which records a cookie together
 * with its AuthType) and Clear.
 */
using Melteria.XsfClient.Consts;

namespace Melteria.XsfClient.Infrastructure.Auth
{
    public interface IAuthManager : IAuthProvider
    {
        void Load();
        bool IsAuthorized { get; }
        void SaveAuth(string cookie, AuthType authType);
        void Clear();
    }
}
