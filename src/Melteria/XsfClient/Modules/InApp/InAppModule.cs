/*
 * Binds the in-app request and response models to the shared module base and sends them under the
 * same "ask" protocol as images.
 */
using Melteria.XsfClient.Dependencies;

namespace Melteria.XsfClient.Modules.InApp
{
    public class InAppModule : XsfModule<InAppRequestModel, InAppResponseModel>
    {
        public InAppModule(IModuleDependencies dependencies) : base(dependencies)
        {
        }

        protected override string Protocol
        {
            get { return "ask"; }
        }
    }
}
