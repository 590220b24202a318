/*
 * Module that pairs the app version request and response models and sets its protocol to ask. The
 * rest of its behaviour comes from XsfModule.
 */
using Melteria.XsfClient.Dependencies;

namespace Melteria.XsfClient.Modules.AppVersion
{
    public class AppVersionModule : XsfModule<AppVersionRequestModel, AppVersionResponseModel>
    {
        public AppVersionModule(IModuleDependencies dependencies) : base(dependencies)
        {
        }

        protected override string Protocol => "ask";
    }
}
