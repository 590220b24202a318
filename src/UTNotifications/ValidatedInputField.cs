/*
 * Checks an InputField's text against a regex built from RequiredPattern, shows the child named
 * "Incorrect" whenever the text fails, and exposes IsValid to other components such as
 * ValidatedInputDependent.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace UTNotifications {

    // Attach to InputFields with a `Required` regex pattern. Has an `Incorrect` child to show/hide based on validity.
    [RequireComponent(typeof(InputField))]
    public class ValidatedInputField : MonoBehaviour {

        public string RequiredPattern;

        Regex regex; 
        InputField inputField;
        GameObject incorrect;

        public bool IsValid() {
            // IsMatch succeeds if the pattern matches anywhere in the text, so the pattern "\d"
            // accepts "a1" unless it is anchored with ^ and $.
            return regex.IsMatch(inputField.text);
        }

        public string text {
            get { return inputField.text; }
            set { inputField.text = value; }
        }

        void Awake() {
            regex = new Regex(RequiredPattern);
            inputField = GetComponent<InputField>();
            incorrect = transform.Find("Incorrect").gameObject;
            inputField.onValueChanged.AddListener(OnValueChanged);
        }

        void Start() {
            // Runs once, after the setup in Awake, so the marker reflects the starting text before
            // any edit.
            OnValueChanged(inputField.text);
        }

        void OnValueChanged(string value) {
            incorrect.SetActive(!IsValid());
        }
    }

}
