/*
 * Immutable record of one profile operation: its type and key, its value and result as raw JSON,
 * and an integer status with a message.
 */
using Melteria.XsfClient.Extensions.JSONObject;

namespace Melteria.XsfClient.Modules.Profile
{
    public class Operation
    {
        public Operation(OperationType type, string key, JSONObject value, JSONObject result, int status, string message)
        {
            Type = type;
            Key = key;
            Value = value;
            Result = result;
            Status =status;
            Message = message;
        }

        public OperationType Type { get; }
        public string Key { get; }
        public JSONObject Value { get; }
        public JSONObject Result { get; }
        public int Status { get; }
        public string Message { get; }
    }
}
