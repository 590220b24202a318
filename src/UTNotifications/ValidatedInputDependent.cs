using UnityEngine;
using UnityEngine.UI;

namespace UTNotifications {

    // Given ValidatedInputFields this GameObject is only active when all (or one for optional groups) are valid
    [RequireComponent(typeof(Button))]
    public class ValidatedInputDependent : MonoBehaviour {

        // If true, overrides the sample's settings to enable this so that push notification registration
        // can be completed for testing. (for example, registation requires a Google API/sender id, we
        // want the button active all the time doing this).
        public bool AllowWhenPushDisabled;

        public ValidatedInputField[] ValidatedInputFields;
        Button button;

        void Start() {
            if (AllowWhenPushDisabled && !PushNotificationsEnabled()) {
                // Disabling stops Update, so the button keeps its current interactable state;
                // button is cached in every case where Update runs.
                enabled = false;
            } else {
                button = GetComponent<Button>();
            }
        }

        void Update() {
            bool valid = true;
            // With no fields the loop finds nothing invalid and the button stays enabled.
            foreach (ValidatedInputField field in ValidatedInputFields) {
                if (!field.IsValid()) {
                    valid = false;
                    break;
                }
            }
            this.button.interactable = valid;
        }

        private bool PushNotificationsEnabled() {
            return Settings.Instance.PushNotificationsEnabledFirebase || Settings.Instance.PushNotificationsEnabledAmazon;
        }

    }

}
