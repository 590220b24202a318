/*
 * Authorized module that sends exchange requests on the "do" protocol. It is built with an auth
 * provider, and XsfServer passes its auth manager as that provider.
 */
using Melteria.XsfClient.Dependencies;

namespace Melteria.XsfClient.Modules.Exchange
{
    public class ExchangeModule : XsfAuthorizedModule<ExchangeBaseRequestModel, ExchangeResponseModel>
    {
        public ExchangeModule(IModuleDependencies dependencies, IAuthProvider authProvider) : base(dependencies, authProvider) { }

        protected override string Protocol { get { return "do"; } }
    }
}
