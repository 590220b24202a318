/*
 * Routes the "profile" protocol through CustomXsfModule, so requests carry the session cookie and
 * the result code comes from the reply's rc field.
 */
using Calvevel.Xsf.ClientModules.Profile;
using Melteria.XsfClient.Dependencies;
using CalveVel.Helpers.XSF.ClientModules;
using Calvevel.Xsf.Model;

namespace CalveVel.Helpers.XSF.ClientModules.Profile
{
	public class ProfileModule : CustomXsfModule<ProfileRequestModel, ProfileResponseModel>
	{			
		public ProfileModule(IModuleDependencies dependencies, IXsfEditableDependencies xsfDependencies) : base(dependencies, xsfDependencies)
		{
		}

		protected override string Protocol
		{
			get { return "profile"; }
		}
	}
}
