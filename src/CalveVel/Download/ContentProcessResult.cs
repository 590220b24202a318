/*
 * Holds the outcome of one processing step as a state plus a description, and converts it to and
 * from a JSON object with "state" and "description" keys, so a saved result can be restored later.
 */
using Boomlagoon.JSON;
using CalveVel.Download.Model;
using ProcessResultState = Assets.Scripts.CalveVel.Download.ProcessResultState;

namespace CalveVel.Download
{
	public class ContentProcessResult : IContentProcessResult
    {
        public ContentProcessResult(ProcessResultState state, string description = "")
        {
            State = state;
            Description = description;
        }

        /// <summary>
        /// Restoring never throws on bad fields: a missing or unparseable state becomes
        /// NotProcessed, and a missing or unreadable description becomes empty. The state is
        /// matched by enum name ignoring case, so "ok" and "OK" both give Ok.
        /// </summary>
        public ContentProcessResult(JSONObject restoredResult)
        {
            if (restoredResult.ContainsKey("state"))
            {
                try
                {
                    State = (ProcessResultState)System.Enum.Parse(typeof(ProcessResultState), restoredResult.GetString("state"), true);
                }
                catch
                {
                    State = ProcessResultState.NotProcessed;
                }
            }
            else
            {
                State = ProcessResultState.NotProcessed;
            }
            if (restoredResult.ContainsKey("description"))
            {
                try
                {
                    Description = restoredResult.GetString("description");
                }
                catch
                {
                	Description = string.Empty;
                }
            }
            else
            {
                Description = string.Empty;
            }
        }

        public ProcessResultState State { get; private set; }
        
        public string Description { get; private set; }
		
        /// <summary>
        /// The state is written by enum name, which the JSON constructor parses back.
        /// </summary>
        public JSONObject ToJson()
        {
            return new JSONObject
            {
                {"state", State.ToString()}, {"description", Description}
            };
        }
    }
}
