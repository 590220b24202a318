/*
 * Hides its GameObject until Manager reports that it has initialized, then shows it again and
 * stops listening.
 */
using UnityEngine;

namespace UTNotifications {

    // Will deactivate the GameObject until the manager has been initialized.
    public class WaitForInitialized : MonoBehaviour {

        void Start() {
            if (!Manager.Instance.Initialized) {
                Manager.Instance.OnInitialized += OnInitialized;
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Unsubscribes if the object is destroyed before initialization; the null check covers a
        /// Manager that is already gone.
        /// </summary>
        void OnDestroy() {
            if (Manager.Instance != null) {
                Manager.Instance.OnInitialized -= OnInitialized;
            }
        }

        void OnInitialized() {
            gameObject.SetActive(true);
            Manager.Instance.OnInitialized -= OnInitialized;
        }
    }

}
