/*
 * Builds a versions request that posts one form parameter, "data", which holds a JSON object
 * mapping a file name to its path.
 */
using System.Collections;
using System.Collections.Generic;
using Melteria.XsfClient.Extensions.JSONObject;
using Melteria.XsfClient.Models.Request;

namespace Calvevel.Xsf.ClientModules.Versions
{
	public class VersionsRequestModel : RequestModel
	{
		private readonly JSONObject _fileDataObject;
		/// <summary>
		/// filePath defaults to "/", so new VersionsRequestModel("a.json") posts
		/// data={"a.json":"/"}.
		/// </summary>
		public VersionsRequestModel(string fileName, string filePath = "/")
		{
            _fileDataObject = new JSONObject();
            _fileDataObject.AddField(fileName, filePath);
		}

        public override IDictionary<string, string> GetPostParameters()
        {
            // The JSON object is serialized on each call, so the request always posts exactly one
            // parameter.
            return new Dictionary<string, string> { { "data", _fileDataObject.ToString() } };
        }
	}
}
