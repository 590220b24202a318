using UnityEngine;
using UnityEngine.UI;

namespace UTNotifications {

    // Helper script to make a button text color fade when the button is disabled with it set to a different color
    [RequireComponent(typeof(Button))]
    public class ButtonHelper : MonoBehaviour {

        // Disabled button text will be this color
        public Color DisabledColor = new Color(0.462f, 0.482f, 0.494f);

        Button button;
        Text text;
        Color initialColor;
        /// <summary>
        /// Starts true so a button that is already non-interactable gets DisabledColor on the first
        /// Update.
        /// </summary>
        bool lastInteractable = true;

        void Start() {
            button = GetComponent<Button>();
            text = transform.GetComponentInChildren<Text>();
            // Captured before any change, so re-enabling restores the text's original color.
            initialColor = text.color;
        }

        void Update() {
            if (lastInteractable != button.interactable) {
                lastInteractable = button.interactable;
                text.color = lastInteractable ? initialColor : DisabledColor;
            }
        }
    }

}
