/*
 * Builds the request payload for updating customer properties: the update endpoint name plus a
 * data dictionary with IDs, project token and properties.
 */
using System.Collections.Generic;

namespace Infinario.Commands {
    internal class UpdateCommand : Command {
        Dictionary<string, object> properties;
        string projectToken;
        Dictionary<string,object> ids;

        public UpdateCommand(Dictionary<string, object> properties, string projectToken, Dictionary<string, object> ids) {
            this.properties = properties;
            this.projectToken = projectToken;
            this.ids = ids;
        }

        /// <summary>
        /// The ID dictionary is sent under the key "ids", unlike "customer_ids" in TrackCommand.
        /// Null properties become an empty dictionary.
        /// </summary>
        public object Execute() {
            return new Dictionary<string, object> {
                { "name",   Constants.ENDPOINT_UPDATE },
                { "data",   new Dictionary<string, object> {
                    {"ids", ids},
                    {"project_id", projectToken},
                    {"properties", properties == null ? new Dictionary<string, object>() : properties }
                } }
            };
        }
    }
}
