/*
 * Reads the answer node of a version response into the live version number and the list of
 * critical update numbers.
 */
using System.Collections.Generic;
using Melteria.XsfClient.Extensions.JSONObject;
using Melteria.XsfClient.Models.Response;

namespace Melteria.XsfClient.Modules.AppVersion
{
    public class AppVersionResponseModel : XsfAnswerModel
    {
        public int LiveVersion { get; private set; }

        public IEnumerable<int> CriticalUpdates { get; private set; }

        protected override void InitFromJson(JSONObject json)
        {
            List<int> r = new List<int>();
            var isCritical = json["is_critical"].list;
            foreach (var i in isCritical)
            {
                // Each item is parsed from its JSON text, so items must be bare integers. A quoted
                // item would make int.Parse throw.
                r.Add(int.Parse(i.ToString()));
            }

            // The live version may arrive quoted, so surrounding double quotes are trimmed before
            // parsing: "12" becomes 12.
            LiveVersion = int.Parse(json["live_version"].ToString().Trim('\"'));
            CriticalUpdates = r;
        }
    }
}
