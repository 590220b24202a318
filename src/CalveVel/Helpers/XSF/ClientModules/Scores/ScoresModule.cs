/*
 * Routes the "scores" protocol through CustomXsfModule, so requests carry the session cookie and
 * the result code comes from the reply's rc field.
 */
using Melteria.XsfClient.Dependencies;
using Melteria.XsfClient.Models.Response;
using CalveVel.Helpers.XSF.ClientModules;
using Calvevel.Xsf.Model;

namespace CalveVel.Helpers.XSF.ClientModules.Scores
{
	public class ScoresModule : CustomXsfModule<ScoresRequestModel, ScoresResponseModel>
	{
		public ScoresModule(IModuleDependencies dependencies, IXsfEditableDependencies xsfDependencies): base(dependencies, xsfDependencies)
		{
		}

		protected override string Protocol
		{
			get { return "scores"; }
		}
	}
}
