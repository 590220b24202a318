/*
 * Maps the "link" protocol to the file-link request and response models through the plain
 * XsfModule base.
 */
using Melteria.XsfClient.Dependencies;
using Melteria.XsfClient.Modules;

namespace CalveVel.Helpers.XSF.ClientModules.FileLink
{
	public class FileLinkModule : XsfModule<FileLinkRequestModel, FileLinkResponseModel>
	{	
		public FileLinkModule(IModuleDependencies dependencies): base(dependencies)
		{
		}

		protected override string Protocol
		{
			get { return "link"; }
		}
	}
}
