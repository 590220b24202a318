/*
 * Maps the "ask_and_compare" protocol to the config request and response models through XsfModule
 * rather than CustomXsfModule.
 */
using CalveVel.Helpers.XSF.ClientModules.AskConfig;
using Melteria.XsfClient.Dependencies;
using Melteria.XsfClient.Modules;

namespace Calvevel.Xsf.ClientModules.AskConfig
{
	public class AskConfigModule : XsfModule<AskConfigRequestModel, AskConfigResponseModel>
	{			
		public AskConfigModule(IModuleDependencies dependencies): base(dependencies)
		{
		}

		protected override string Protocol
		{
			get { return "ask_and_compare"; }
		}
	}
}
