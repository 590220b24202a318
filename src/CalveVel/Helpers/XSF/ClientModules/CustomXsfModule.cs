/*
 * Serves as a base for modules that parse JSON replies with JsonResponseParser, read the result
 * code from the reply's rc field and send the editable dependencies' session id as a cookie
 * header.
 */
using Melteria.XsfClient.Dependencies;
using Melteria.XsfClient.Extensions.JSONObject;
using Melteria.XsfClient.Models.Parsers;
using Melteria.XsfClient.Models.Request;
using Melteria.XsfClient.Models.Response;
using Melteria.XsfClient.Modules;
using Calvevel.Xsf.Model;
using System.Collections.Generic;

namespace CalveVel.Helpers.XSF.ClientModules
{

	public abstract class CustomXsfModule<TRequestModel, TResponseModel> : XsfBaseModule<TRequestModel, TResponseModel>
		where TRequestModel : RequestModel
		where TResponseModel : ResponseModel, new()
	{
		private readonly IXsfEditableDependencies _dependencies;

		protected CustomXsfModule(IModuleDependencies dependencies, IXsfEditableDependencies xsfDependencies): base(dependencies, new JsonResponseParser<TResponseModel>())
		{
			_dependencies = xsfDependencies;
		}

		protected override int GetResponseCode(JSONObject obj)
		{
			// The base result is discarded. rc starts at -1, and the lambda puts it back to -1 if
			// GetField falls back, so a reply without rc yields -1.
			base.GetResponseCode(obj);
			int rc = -1;
			obj.GetField(ref rc, "rc", x => { rc = -1; });
			return rc;
		}

		protected override Dictionary<string, string> GetHeaders()
		{
			var dictionary = base.GetHeaders();
			// With an empty or null session id, the base headers go out unchanged.
			if (!string.IsNullOrEmpty(_dependencies.XsfSid))
			{
				dictionary.Add("cookie", _dependencies.XsfSid);
			}
			return dictionary;
		}
	}
}
