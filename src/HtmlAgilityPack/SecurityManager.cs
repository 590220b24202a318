// Stand-in for the .NET Framework's System.Security.SecurityManager, absent from .NET: no permission is granted.
using System.Security;

namespace HtmlAgilityPack
{
    public static class SecurityManager
    {
        public static bool IsGranted(IPermission permission)
        {
            return false;
        }
    }
}
