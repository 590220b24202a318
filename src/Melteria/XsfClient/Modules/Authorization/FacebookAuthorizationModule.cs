/*
 * Facebook variant of AuthorizationModule: it only supplies the register path and inherits parsing
 * and response-code handling from the shared authorization base.
 */
using Melteria.XsfClient.Dependencies;

namespace Melteria.XsfClient.Modules.Authorization
{
    public sealed class FacebookAuthorizationModule : AuthorizationModule
    {
        public FacebookAuthorizationModule(IModuleDependencies dependencies) : base(dependencies)
        {
        }

        protected override string Protocol
        {
            get { return "register/mobile/facebook"; }
        }
    }
}
