/*
 * Fetches the server clock over the "time" protocol. The request sends an empty JSON object, and
 * the answer reads "server_time" as a Unix timestamp and converts it to a DateTime through
 * TimeUtils.
 */
using System;
using System.Globalization;
using Melteria.XsfClient.Dependencies;
using Melteria.XsfClient.Extensions.JSONObject;
using Melteria.XsfClient.Models.Request;
using Melteria.XsfClient.Models.Response;
using Melteria.XsfClient.Modules;
using Melteria.XsfClient.Utils;

namespace CalveVel.Helpers.XSF.ClientModules.Time
{
    public class TimeModule : XsfModule<TimeRequestModel, TimeResponseModel>
    {
        protected override string Protocol => "time";

        public TimeModule(IModuleDependencies dependencies) : base(dependencies)
        {
            
        }
    }

    public class TimeRequestModel : XsfRequestModel
    {
        protected override JSONObject ToJson()
        {
            return new JSONObject();
        }
    }

    public class TimeResponseModel : XsfAnswerModel
    {
        public DateTime ServerTime { get; private set; }

        protected override void InitFromJson(JSONObject json)
        {
            // The value may arrive as a quoted string, so quotes are trimmed first. Invariant
            // culture keeps the dot as the decimal separator, so "12.5" parses to 12.5 in every
            // locale. Non-numeric text makes double.Parse throw.
            double timestamp = double.Parse(json["server_time"].ToString().Trim('"'), CultureInfo.InvariantCulture);
            ServerTime = TimeUtils.UnixTimeStampToDateTime(timestamp);
        }
    }
}
