/*
 * Posts the caller's event JSON under the "event" key, added to whatever parameters
 * AuthorizedRequestModel supplies.
 */
using System.Collections.Generic;
using CalveVel.Helpers.XSF.Engine.Requests;

namespace Calvevel.Xsf.ClientModules.Do
{
	public class DoRequestModel : AuthorizedRequestModel
	{
		private readonly string _event;

		public DoRequestModel(string eventJson)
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
