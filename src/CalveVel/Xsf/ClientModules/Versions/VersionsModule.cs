/*
 * Binds the "versions" protocol to a module that posts VersionsRequestModel and keeps the answer
 * as raw JSON text in VersionsResponseModel.
 */
using Melteria.XsfClient.Modules;
using Melteria.XsfClient.Dependencies;

namespace Calvevel.Xsf.ClientModules.Versions
{
	public class VersionsModule : XsfModule<VersionsRequestModel, CalveVel.Helpers.XSF.ClientModules.Versions.VersionsResponseModel>
	{
        protected override string Protocol { get { return "versions"; } }

		public VersionsModule(IModuleDependencies dependencies) : base(dependencies)
		{
		}
	}
}
