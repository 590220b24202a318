/*
 * A request model whose POST parameters identify the caller, either by token or by an anonymous
 * flag, always paired with a uid.
 */
using System.Collections.Generic;
using Melteria.XsfClient.Models.Request;

namespace CalveVel.Helpers.XSF.Engine.Requests
{
	public class AuthorizedRequestModel : RequestModel
	{
		private string _token;
		private string _uid;

		/// <summary>
		/// Called by CustomXsfServer.SetAuthCredentials just before sending; until then both values
		/// are null.
		/// </summary>
		public void SetAuthCredentials(string token, string uid)
		{
			this._token = token;
			this._uid = uid;
		}

		/// <summary>
		/// Builds a fresh dictionary each call with exactly two entries. For example, token "t" and
		/// uid "u" give {token: t, uid: u}, while a null or empty token gives {_anonymous: "1",
		/// uid: u}. The uid entry is added even when it is null.
		/// </summary>
		public override IDictionary<string, string> GetPostParameters()
		{
			var parameters = new Dictionary<string, string>();
			if (string.IsNullOrEmpty(this._token))
			{
				parameters.Add(AuthorizedRequestConsts.ANON_KEY, "1");
			}
			else
			{
				parameters.Add(AuthorizedRequestConsts.TOKEN_KEY, this._token);
			}
			parameters.Add(AuthorizedRequestConsts.UID_KEY, this._uid);
			return parameters;
		}
	}
}
