/*
 * Parses the sync answer as an object whose keys are level identifiers and whose values are
 * download links, giving one ActualFileInfo per key. An empty object means there is nothing to
 * update.
 */
using System.Collections.Generic;
using System.Linq;

namespace Melteria.XsfClient.Modules.LevelsSync
{
    public class LevelsSyncResponseModel : FilesSyncResponseModelBase
    {
        public LevelsSyncResponseModel() { }

        public LevelsSyncResponseModel(IEnumerable<ActualFileInfo> filesToUpdate)
        {
            FilesToUpdate = filesToUpdate;
        }

        protected override void InitFromJson(Extensions.JSONObject.JSONObject json)
        {
            var levels = json.keys.Select(lvl => new ActualFileInfo(lvl.Trim('"'), json[lvl].ToString().Trim('"'))).ToList();

            FilesToUpdate = levels;
        }
    }
}
