/*
 * Forwards clicks on the back button to the BackButtonClicked event and exposes the map top view
 * to other code.
 */
using UnityEngine;
using Object = UnityEngine.Object;
using System;
using BubbleBirds5.View.Map;

namespace BubbleBirds5.Space
{
    public class SpaceMenuView : MonoBehaviour
    {
        [SerializeField] private UIButton _backButton;
        [SerializeField] private MapTopView _mapTopView;

        public event Action BackButtonClicked;

        public MapTopView MapTopView => _mapTopView;

        private void Awake()
        {
            if (_backButton != null)
            {
                // Assigning onClick replaces any handler already set on that listener; if no
                // button is assigned, nothing is wired.
                UIEventListener.Get(_backButton.gameObject).onClick = OnBackButtonClicked;
            }
        }

        private void OnBackButtonClicked(GameObject obj)
        {
            BackButtonClicked?.Invoke();
        }

    }
}
