using UnityEngine;
using UnityEngine.UI;

namespace UTNotifications {

    // Attach to Toggles you want their value remembered between runs. Requires unique GameObject
    // paths so these are unique per-object. Uses PlayerPrefs to remember the values
    [RequireComponent(typeof(Toggle))]
    public class RememberValueToggle : MonoBehaviour {

        private Toggle toggle;
        private string uniqueName;

        void Awake() {
            toggle = GetComponent<Toggle>();
            uniqueName = SampleUtils.UniqueName(transform);
            // PlayerPrefs has no bool, so on is stored as 1 and any non-zero value reads as on.
            toggle.isOn = (PlayerPrefs.GetInt(uniqueName, toggle.isOn ? 1 : 0) == 0 ? false : true);
            // Registered after restoring, so loading the saved value doesn't write it straight
            // back.
            toggle.onValueChanged.AddListener(OnValueChanged);
        }

        void OnValueChanged(bool value) {
            PlayerPrefs.SetInt(uniqueName, value ? 1 : 0);
        }
    }

}
