/*
 * Sends fbgraphapi requests through XsfModule. GetResponseCode ignores the reply and returns 0 for
 * every response, so no code is ever read from the reply body.
 */
using Melteria.XsfClient.Dependencies;
using Melteria.XsfClient.Extensions.JSONObject;
using Melteria.XsfClient.Modules;

namespace CalveVel.Helpers.XSF.ClientModules.GraphApi
{
	public class GraphApiModule : XsfModule<GraphApiRequestModel, GraphApiResponseModel>
	{	
		public GraphApiModule(IModuleDependencies dependencies): base(dependencies)
		{
		}

		protected override string Protocol
		{
			get { return "fbgraphapi"; }
		}

		protected override int GetResponseCode(JSONObject obj)
		{
			return 0;
		}
	}
}
