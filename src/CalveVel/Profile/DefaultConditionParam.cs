/*
 * A condition parameter that keeps the parsed JSON object as it is and returns that same object
 * from ToJSON. Merge does nothing.
 */
using Boomlagoon.JSON;
using UnityEngine;

namespace CalveVel.Profile
{
    public sealed class DefaultConditionParam : IConditionParam
    {
        private JSONObject _saveData;

        public DefaultConditionParam()
        {
        }

        public void Merge(IConditionParam otherParam)
        {
        }

        public void ParseJSON(JSONObject jsonData)
        {
            _saveData = jsonData;
        }

        /// <summary>
        /// Returns null until ParseJSON has been called.
        /// </summary>
        public JSONObject ToJSON()
        {
            return _saveData;
        }
    }
}
