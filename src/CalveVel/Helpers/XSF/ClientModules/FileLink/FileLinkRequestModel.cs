/*
 * Sends a single post parameter: the caller's file path under the "path" key, passed along exactly
 * as given to the constructor.
 */
using System.Collections.Generic;
using Melteria.XsfClient.Models.Request;

namespace CalveVel.Helpers.XSF.ClientModules.FileLink
{
	public class FileLinkRequestModel : RequestModel
	{
		private readonly string _filePath;

		public FileLinkRequestModel(string filePath)
		{
			_filePath = filePath;
		}

		public override IDictionary<string, string> GetPostParameters()
		{
			var postDictionary = new Dictionary<string, string>();
			postDictionary.Add("path", _filePath);
			return postDictionary;
		}
	}
}
