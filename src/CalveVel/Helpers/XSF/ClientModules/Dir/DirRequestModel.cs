/*
 * Request parameters for a directory listing: the path and whether to include subfolders.
 */
using System.Collections.Generic;
using Melteria.XsfClient.Models.Request;

namespace CalveVel.Helpers.XSF.ClientModules.Dir
{
    public class DirRequestModel : RequestModel
    {
        private readonly string _relativeFilePath;
        private bool _recursive;

        public DirRequestModel(string relativeFilePath, bool recursive)
        {
            _relativeFilePath = relativeFilePath;
            _recursive = recursive;
        }

        /// <summary>
        /// bool.ToString gives "True" or "False", so lowercasing sends "true" or "false".
        /// </summary>
        public override IDictionary<string, string> GetPostParameters()
        {
            return new Dictionary<string, string>
            {
                {"path", _relativeFilePath},
                {"recursive", _recursive.ToString().ToLower()}
            };
        }
    }
}
