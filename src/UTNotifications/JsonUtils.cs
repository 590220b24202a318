/*
 * Converts notification buttons and string user data into SimpleJSON nodes. Both methods return
 * null for null or empty input, and the buttons method calls the dictionary method for each
 * button, so a button with no user data gets no "userData" key.
 */
using System.Collections.Generic;
using SimpleJSON;

namespace UTNotifications {
    // Converts notification buttons and user data to JSON
    public sealed class JsonUtils {

        public static JSONArray ToJson(ICollection<Button> buttons) {
            if (buttons == null || buttons.Count == 0) {
                return null;
            }
            JSONArray jsonButtons = new JSONArray();
            foreach (Button button in buttons) {
                JSONClass jsonButton = new JSONClass();
                jsonButton.Add("title", button.title);
                JSONNode jsonUserData = ToJson(button.userData);
                // Casting to object makes this a plain reference check, unaffected by any equality
                // operator that JSONNode declares.
                if ((object)jsonUserData != null) {                                             // only add "userData" if there is something to put there
                    jsonButton.Add("userData", jsonUserData);
                }
                jsonButtons.Add(jsonButton);
            }
            return jsonButtons;
        }

        public static JSONNode ToJson(IDictionary<string, string> userData) {
            if (userData == null || userData.Count == 0) {
                return null;
            }
            JSONClass jsonUserData = new JSONClass();
            foreach (KeyValuePair<string, string> kvp in userData) {
                // Each value is wrapped as a JSONData string node, and keys are copied unchanged
                // from the dictionary.
                jsonUserData.Add(kvp.Key, new JSONData(kvp.Value));
            }
            return jsonUserData;
        }
    }
}
