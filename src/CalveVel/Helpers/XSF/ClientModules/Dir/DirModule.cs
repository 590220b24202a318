/*
 * XSF client module for the "dir" protocol, pairing DirRequestModel parameters with a
 * DirResponseModel result.
 */
using Melteria.XsfClient.Dependencies;
using Melteria.XsfClient.Modules;

namespace CalveVel.Helpers.XSF.ClientModules.Dir
{
    public class DirModule : XsfModule<DirRequestModel, DirResponseModel>
    {
        public DirModule(IModuleDependencies dependencies) : base(dependencies)
        {
        }

        protected override string Protocol => "dir";
    }
}
