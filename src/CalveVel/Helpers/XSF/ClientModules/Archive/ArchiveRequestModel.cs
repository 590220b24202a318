/*
 * Posts the caller's file list string under "files", always paired with a fixed "save" value of
 * "1".
 */
using System.Collections.Generic;
using Melteria.XsfClient.Models.Request;

namespace CalveVel.Helpers.XSF.ClientModules.Archive
{
	public class ArchiveRequestModel : RequestModel
	{
		private readonly string _files;

		public ArchiveRequestModel(string fileList)
		{
			_files = fileList;
		}

		public override IDictionary<string, string> GetPostParameters()
		{
			var postDictionary = new Dictionary<string, string>();
			postDictionary.Add("files", _files);
            postDictionary.Add("save", "1");
			return postDictionary;
		}
	}
}
