using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UTNotifications {

    // Turn a Button into a "more" Button popping up a menu like the `Popup`
    [RequireComponent(typeof(Button))]
    public class MoreButton : MonoBehaviour {

        // Prefab used for the popup
        public GameObject PopupPrefab;

        // Menu items
        public PopupMenuItem[] MenuItems;

        // Active popup
        GameObject popup;

        void Start() {
            GetComponent<Button>().onClick.AddListener(OnClick);
        }

        /// <summary>
        /// Acts as a toggle: a click while the popup is open closes it instead of opening a second
        /// one.
        /// </summary>
        void OnClick() {

            // Remove an existing popup if it exists
            if (popup != null) {
                Destroy(popup);
                popup = null;
                return;
            }

            // Create the popup and add the items
            popup = Instantiate(PopupPrefab, GetComponentInParent<Canvas>().transform, false);
            // Items are added in MenuItems order, and each item's action runs when that item is
            // clicked.
            var popupBelow = popup.GetComponent<Popup>();
            foreach (var item in MenuItems) {
                popupBelow.AddItem(item.label, item.action);
            }
        }

        public struct PopupMenuItem {
            public readonly String label;
            public readonly UnityAction action;

            public PopupMenuItem(String label, UnityAction action) {
                this.label = label;
                this.action = action;
            } 
        }

        /// <summary>
        /// Returns null when no active MoreButton is in the loaded scenes.
        /// </summary>
        public static MoreButton FindInstance() {
            return FindObjectOfType<MoreButton>();
        }
    }

}
