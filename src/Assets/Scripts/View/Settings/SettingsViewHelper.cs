/*
 * At Start, shows the GPGS button and moves the profile button to the higher of two fixed local
 * positions. Start always passes true, so only the GPGS branch runs here; with false, the button
 * would be hidden and the profile button placed lower.
 */
using UnityEngine;

namespace Assets.Scripts.View.Settings
{
    public class SettingsViewHelper : MonoBehaviour
    {
        [SerializeField]
        private Transform _profileButton;
        [SerializeField]
        private Transform _gpgsButton;

        private bool _useGpggs;

        /// <summary>
        /// These two local positions are the profile button's only layout choices: y 328 without
        /// the GPGS button and y 454 with it.
        /// </summary>
        private readonly Vector3 _noGpgsPosition = new Vector3(0f, 328f, 0f);
        private readonly Vector3 _gpgsPosition = new Vector3(0f, 454f, 0f);

        private void Start()
        {
            _useGpggs = true;
            UpdateSettingsView(_useGpggs);
        }

        /// <summary>
        /// The visibility and the position must be set together, or the profile button would sit in
        /// the wrong slot for the current button layout.
        /// </summary>
        private void UpdateSettingsView(bool useGpggs)
        {
            SetGpgsButtonVisability(useGpggs);

            if (useGpggs)
            {
                SetProfileButtonGpgsPosition();
            }
            else
            {
                SetProfileButtonNoGpgsPosition();
            }
        }

        private void SetGpgsButtonVisability(bool visible)
        {
            _gpgsButton.gameObject.SetActive(visible);
        }

        private void SetProfileButtonNoGpgsPosition()
        {
            _profileButton.localPosition = _noGpgsPosition;
        }

        private void SetProfileButtonGpgsPosition()
        {
            _profileButton.localPosition = _gpgsPosition;
        }
    }
}
