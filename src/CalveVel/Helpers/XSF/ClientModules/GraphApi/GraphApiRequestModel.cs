/*
 * Forwards one parameter string, built by the caller, under the fb_request_params key as the
 * request's only post parameter.
 */
using System.Collections.Generic;
using Melteria.XsfClient.Models.Request;

namespace CalveVel.Helpers.XSF.ClientModules.GraphApi
{
	public class GraphApiRequestModel : RequestModel
	{
		private readonly string _params;

		public GraphApiRequestModel(string requestParams)
		{
			_params = requestParams;
		}

		public override IDictionary<string, string> GetPostParameters()
		{
			var postDictionary = new Dictionary<string, string>();
			postDictionary.Add("fb_request_params", _params);
			return postDictionary;
		}
	}
}
