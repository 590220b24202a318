/*
 * Anonymous variant of AuthorizationModule: it only supplies its protocol path and inherits
 * response parsing and response-code handling from the shared authorization base.
 */
using Melteria.XsfClient.Dependencies;

namespace Melteria.XsfClient.Modules.Authorization
{
    public sealed class AnonymousAuthorizationModule : AuthorizationModule
    {
        public AnonymousAuthorizationModule(IModuleDependencies dependencies) : base(dependencies)
        {
        }

        protected override string Protocol
        {
            get { return "authorize/mobile/anonymous"; }
        }
    }
}
