/*
 * Routes the "do" protocol through CustomXsfModule, which adds the session cookie and takes the
 * result code from the reply's rc field.
 */
using Calvevel.Xsf.ClientModules.Do;
using Melteria.XsfClient.Dependencies;
using CalveVel.Helpers.XSF.ClientModules;
using Calvevel.Xsf.Model;

namespace CalveVel.Helpers.XSF.ClientModules.Do
{
	public class DoModule : CustomXsfModule<DoRequestModel, DoResponseModel>
	{
		public DoModule(IModuleDependencies dependencies, IXsfEditableDependencies xsfDependencies) : base(dependencies, xsfDependencies)
		{
		}

		protected override string Protocol
		{
			get { return "do"; }
		}
	}
}
