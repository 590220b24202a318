/*
 * Sends check_fb_token requests through CustomXsfModule, so the reply's rc becomes the result code
 * and the session id goes out as a cookie header.
 */
using Melteria.XsfClient.Dependencies;
using CalveVel.Helpers.XSF.ClientModules;
using Calvevel.Xsf.Model;

namespace CalveVel.Helpers.XSF.ClientModules.CheckToken
{
	public class CheckTokenModule : CustomXsfModule<CheckTokenRequestModel, CheckTokenResponseModel>
	{					
		public CheckTokenModule(IModuleDependencies dependencies, IXsfEditableDependencies xsfDependencies) : base(dependencies, xsfDependencies)
		{
		}

		protected override string Protocol
		{
			get { return "check_fb_token"; }
		}
	}
}
