/*
 * Routes the "invite" protocol through CustomXsfModule, so requests carry the session cookie and
 * results are coded by the reply's rc field.
 */
using Calvevel.Xsf.ClientModules.Invite;
using Melteria.XsfClient.Dependencies;
using CalveVel.Helpers.XSF.ClientModules;
using Calvevel.Xsf.Model;

namespace CalveVel.Helpers.XSF.ClientModules.Invite
{
	public class InviteModule : CustomXsfModule<InviteRequestModel, InviteResponseModel>
	{

		public InviteModule(IModuleDependencies dependencies, IXsfEditableDependencies xsfDependencies) : base(dependencies, xsfDependencies)
		{
		}

		protected override string Protocol
		{
			get { return "invite"; }
		}
	}
}
