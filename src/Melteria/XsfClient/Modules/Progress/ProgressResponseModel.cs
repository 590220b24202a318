/*
 * Reads the progress reply: one boolean for each condition key under the check field, plus an
 * optional lives timer.
 */
using System.Collections.Generic;
using Melteria.XsfClient.Extensions.JSONObject;
using Melteria.XsfClient.Models.Response;

namespace Melteria.XsfClient.Modules.Progress
{
    /// <summary>
    /// The result of each condition by its key, and the lives timer.
    /// </summary>
    public class ProgressResponseModel : XsfAnswerModel
    {
        public IDictionary<string, bool> Checks { get; private set; }

        public long LivesTimer { get; private set; }

        protected override void InitFromJson(JSONObject json)
        {
            Checks = new Dictionary<string, bool>();
            var check = json[Strings.CHECK_KEY];
            // The keys and list collections run in parallel, so index i pairs each condition key
            // with its result.
            for (var i = 0; i < check.keys.Count; i++)
            {
                Checks.Add(check.keys[i], check.list[i].b);
            }

            var livesTimer = json[Strings.LIVES_TIMER_KEY];
            // A reply without the lives timer field gives 0.
            LivesTimer = livesTimer != null ? livesTimer.i : 0;
        }
    }
}
