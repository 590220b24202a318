/*
 * Describes a Get request for payable data that carries only the device id, both as a parameter
 * and as a JSON field.
 */
using System.Collections.Generic;
using Melteria.XsfClient.Extensions.JSONObject;
using Melteria.XsfClient.Models.Request;

namespace Melteria.XsfClient.Modules.Payable
{
    public class PayableRequestModel : XsfRequestModel
    {
        private readonly string _deviceId;

        public PayableRequestModel(string deviceId)
        {
            _deviceId = deviceId;
        }

        public override XsfRequestType RequestType => XsfRequestType.Get;

        /// <summary>
        /// Sends the device id as the only parameter, under device_id. A Dictionary accepts a null
        /// value, so a null id is still added.
        /// </summary>
        public override IDictionary<string, string> GetParameters()
        {
            var parameters = new Dictionary<string, string>
            {
                {Strings.DEVICE_ID_KEY, _deviceId}
            };
            return parameters;
        }

        /// <summary>
        /// Builds the same single device_id field as a JSON object.
        /// </summary>
        protected override JSONObject ToJson()
        {
            var root = new JSONObject();
            root.AddField(Strings.DEVICE_ID_KEY, _deviceId);
            return root;
        }
    }
}
