using UnityEngine;
using UnityEngine.UI;

namespace UTNotifications {

    // Attach to InputFields you want their value remembered between runs. Requires unique GameObject
    // paths so these are unique per-object. Uses PlayerPrefs to remember the values
    [RequireComponent(typeof(InputField))]
    public class RememberValueInputField : MonoBehaviour {

        InputField inputField;
        string uniqueName;

        void Awake() {
            inputField = GetComponent<InputField>();
            uniqueName = SampleUtils.UniqueName(transform);
            // The current text is the default, so the first run keeps the value set in the scene.
            inputField.text = PlayerPrefs.GetString(uniqueName, inputField.text);
            inputField.onEndEdit.AddListener(OnEndEdit);
        }

        void OnEndEdit(string value) {
            // Stored only when editing ends, not on every keystroke.
            PlayerPrefs.SetString(uniqueName, value);
        }
    }

}
