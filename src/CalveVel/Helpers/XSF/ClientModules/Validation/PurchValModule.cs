/*
 * Binds the "purchval" protocol to a module that sends PurchValRequestModel requests and parses
 * answers into PurchValResponseModel. It is built from both the module dependencies and the
 * editable XSF dependencies.
 */
using Melteria.XsfClient.Dependencies;
using Calvevel.Xsf.Model;

namespace CalveVel.Helpers.XSF.ClientModules.Validation
{
    public class PurchValModule : CustomXsfModule<Calvevel.Xsf.ClientModules.Validation.PurchValRequestModel, Calvevel.Xsf.ClientModules.Validation.PurchValResponseModel>
    {
        protected override string Protocol { get { return "purchval"; } }

        public PurchValModule(IModuleDependencies dependencies, IXsfEditableDependencies xsfDependencies) : base(dependencies, xsfDependencies)
        {

        }
    }
}
