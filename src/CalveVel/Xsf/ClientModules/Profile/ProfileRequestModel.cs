/*
 * Posts the caller's event JSON under the "event" key, added to the dictionary from
 * AuthorizedRequestModel, and returns that same dictionary.
 */
using System.Collections.Generic;
using CalveVel.Helpers.XSF.Engine.Requests;
using Melteria.XsfClient.Models.Request;

namespace Calvevel.Xsf.ClientModules.Profile
{
	public class ProfileRequestModel : AuthorizedRequestModel
	{
		private readonly string _event;

		public ProfileRequestModel(string eventJson)
		{
			_event = eventJson;
		}

		public override IDictionary<string, string> GetPostParameters()
		{
			var postDictionary = base.GetPostParameters();
			postDictionary.Add(new KeyValuePair<string, string>("event", _event));
			return postDictionary;
		}
	}
}
