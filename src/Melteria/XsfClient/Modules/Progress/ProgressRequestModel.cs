/*
 * Builds the progress request body. Each profile key maps to an object holding one comparer field
 * with its threshold, and all of them sit under the check key.
 */
using System.Collections.Generic;
using Melteria.XsfClient.Extensions.JSONObject;
using Melteria.XsfClient.Models.Request;

namespace Melteria.XsfClient.Modules.Progress
{
    /// <summary>
    /// Each condition is a profile key with a comparer and a number, e.g.
    /// {"check":{"level":{"more":10}}}.
    /// </summary>
    public class ProgressRequestModel : XsfRequestModel
    {
        /// <summary>
        /// The key is the profile key, and the pair holds the comparer and the number to compare
        /// against.
        /// </summary>
        private readonly IDictionary<string, KeyValuePair<ConditionComparer, int>> _conditions;

        public ProgressRequestModel(IDictionary<string, KeyValuePair<ConditionComparer, int>> conditions)
        {
            _conditions = conditions;
        }

        protected override JSONObject ToJson()
        {
            var check = new JSONObject();
            foreach (var condition in _conditions)
            {
                var comparer = new JSONObject();
                // Any comparer other than More is written under the less key. For example, (Less,
                // 5) for "gold" gives "gold":{LESS_KEY:5}.
                comparer.AddField(condition.Value.Key == ConditionComparer.More ? Strings.MORE_KEY : Strings.LESS_KEY, condition.Value.Value);
                check.AddField(condition.Key, comparer);
            }

            var json = new JSONObject();
            json.AddField(Strings.CHECK_KEY, check);
            return json;
        }
    }
}
