/*
 * A condition parameter with no data. Merging and parsing do nothing, and ToJSON returns a new
 * empty JSON object on each call.
 */
using Boomlagoon.JSON;

namespace CalveVel.Profile
{
    public sealed class ConditionParamBase : IConditionParam
    {
        public ConditionParamBase()
        {
        }

        public void Merge(IConditionParam otherParam)
        {
        }

        public void ParseJSON(JSONObject jsonData)
        {
        }

        public JSONObject ToJSON()
        {
            JSONObject jSONObject = new JSONObject();
            return jSONObject;
        }
    }
}
