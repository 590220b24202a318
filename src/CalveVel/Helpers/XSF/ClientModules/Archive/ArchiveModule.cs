/*
 * Binds the "archive" protocol to the archive request and response models through XsfModule, which
 * receives only the module dependencies.
 */
using Melteria.XsfClient.Dependencies;
using Melteria.XsfClient.Modules;
using Calvevel.Xsf.ClientModules.Archive;

namespace CalveVel.Helpers.XSF.ClientModules.Archive
{
	public class ArchiveModule : XsfModule<ArchiveRequestModel, ArchiveResponseModel>
	{	
		public ArchiveModule(IModuleDependencies dependencies): base(dependencies)
		{
		}

		protected override string Protocol
		{
			get { return "archive"; }
		}
	}
}
