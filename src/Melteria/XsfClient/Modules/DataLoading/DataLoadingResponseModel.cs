/*
 * Turns the data-loading reply into the ActualFileInfo list that DataDownloadingModule then
 * fetches.
 */
using System.Collections.Generic;
using System.Linq;
using Melteria.XsfClient.Modules.LevelsSync;
using Melteria.XsfClient.Extensions.JSONObject;

namespace Melteria.XsfClient.Modules.DataLoading
{
    public class DataLoadingResponseModel : FilesSyncResponseModelBase
    {
        public DataLoadingResponseModel()
        {
        }

        public DataLoadingResponseModel(IEnumerable<ActualFileInfo> filesToLoad)
        {
            FilesToUpdate = filesToLoad;
        }

        protected override void InitFromJson(JSONObject json)
        {
            // Each top-level key is a file name and its "way" field is the second argument, both
            // quote-trimmed. For example, {"a":{"way":"p"}} gives ("a","p"). An empty object gives
            // an empty list, and a key without "way" fails on the indexer.
            var files = json.keys.Select(lvl => new ActualFileInfo(lvl.Trim(new[] {'\"'}), json[lvl]["way"].ToString().Trim(new[] {'\"'}))).ToList();
            FilesToUpdate = files;
        } 
    }
}
