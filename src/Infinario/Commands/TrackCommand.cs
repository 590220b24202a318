/*
 * Builds the request payload for a tracked event. The payload is a dictionary holding the track
 * endpoint name and a data dictionary with customer IDs, project token, event type, properties and
 * timestamp.
 */
using System.Collections.Generic;

namespace Infinario.Commands {
    internal class TrackCommand : Command {
        string eventType;
        Dictionary<string, object> properties;
        double timestamp;
        Dictionary<string, object> ids;
        string projectToken;
        public TrackCommand(string eventType, Dictionary<string, object> properties, double timestamp, string projectToken, Dictionary<string, object> ids) {
            this.eventType = eventType;
            this.properties = properties;
            // An undefined timestamp, as judged by Utils.IsDoubleDefined, is replaced with the
            // current time when the command is built, not when it executes.
            this.timestamp = !Utils.IsDoubleDefined(timestamp) ? Utils.GetCurrentTimestamp(): timestamp;
            this.ids = ids;
            this.projectToken = projectToken;
        }

        /// <summary>
        /// Null properties become an empty dictionary. The other stored references are placed into
        /// the payload as given.
        /// </summary>
        public object Execute() {
            return new Dictionary<string, object> {
                { "name",   Constants.ENDPOINT_TRACK },
                { "data",   new Dictionary<string, object> {
                    {"customer_ids", ids},
                    {"project_id", projectToken},
                    {"type", eventType },
                    {"properties", properties == null ? new Dictionary<string, object>() : properties },
                    {"timestamp", timestamp }
                } }
            };
        }
    }
}
