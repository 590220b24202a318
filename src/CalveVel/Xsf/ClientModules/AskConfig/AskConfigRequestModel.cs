/*
 * Builds the post parameters for a config query: a small event JSON plus platform, version and the
 * user id, which is sent under three keys.
 */
using System;
using System.Collections.Generic;
using Melteria.XsfClient.Models.Request;

namespace Calvevel.Xsf.ClientModules.AskConfig
{
	public class AskConfigRequestModel : RequestModel
	{
		private readonly String _event;
		private readonly String _platform;
		private readonly String _uid;
		private readonly String _version;

		public AskConfigRequestModel(String configName, String platform, String uid, String version)
		{
			// The braces are passed in as arguments because literal ones would need escaping; a
			// configName of "levels" yields {"bbirdsv":{"game_configs":[{"levels":"1"}]}}.
			_event = String.Format("{0}\"{1}\":{0}\"game_configs\":[{0}\"{2}\":\"1\"{3}]{3}{3}", "{", "bbirdsv", configName, "}");

			_platform = platform;
			_uid = uid;
			_version = version;
		}

		public override IDictionary<string, string> GetPostParameters()
		{
			var postDictionary = new Dictionary<string, string>();
			postDictionary.Add("event", _event);
			postDictionary.Add("platform", _platform);
			postDictionary.Add("analytics_user_id", _uid);
			postDictionary.Add("infinario_user_id", _uid);
			postDictionary.Add("uid", _uid);
			postDictionary.Add("version", _version);
			return postDictionary;
		}
	}
}
