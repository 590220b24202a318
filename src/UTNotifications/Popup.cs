using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UTNotifications {

    // Popup menu
    public class Popup : MonoBehaviour {

        // Prefab to instantiate for each item
        public GameObject ItemPrefab;

        // Add an item to the popup menu
        public void AddItem(string label, UnityAction action) {
            // Parented in local space under the menu; the first Text and the first Button in the
            // item get the label and the action.
            GameObject item = Instantiate(ItemPrefab, transform, false);
            Text text = item.GetComponentInChildren<Text>();
            text.text = label;
            Button button = item.GetComponentInChildren<Button>();
            button.onClick.AddListener(action);
        }
    }

}
