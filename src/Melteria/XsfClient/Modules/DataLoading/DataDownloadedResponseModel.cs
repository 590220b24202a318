/*
 * Result of a file download: a string-to-string map of fetched files. It is returned by both the
 * custom-data download path and the levels download path.
 */
using System.Collections.Generic;

namespace Melteria.XsfClient.Modules.DataLoading
{
    public class DataDownloadedResponseModel
    {
        public DataDownloadedResponseModel(IDictionary<string, string> filesData)
        {
            FilesData = filesData;
        }

        public IDictionary<string, string> FilesData { get; private set; }
    }
}
