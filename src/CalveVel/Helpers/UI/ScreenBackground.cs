/*
 * Stretches a UI widget, a GameObject's scale, or both to the screen size, multiplied by 1.1 times
 * an optional camera's orthographic size. It reapplies this when the component is enabled and
 * whenever the screen width or height changes. Each side can be held at its current value by its
 * flag.
 */
using UnityEngine;

namespace CalveVel.Helpers.UI
{
    [ExecuteInEditMode]
    public class ScreenBackground : MonoBehaviour
    {
        [SerializeField]
        private UIWidget _uiWidget;
        [SerializeField]
        private Camera _camera;
        [SerializeField]
        private GameObject _gameObject;

        Vector2 _screen;
        private bool _checkWidget = false;

        [SerializeField]
        private bool _changeWidth = true;
        [SerializeField]
        private bool _changeHight = true;

        private void Update()
        {
            // On the first Update with no widget assigned, one is looked up on this object;
            // _checkWidget stops the lookup from repeating when there is none.
            if (_uiWidget == null && _checkWidget == false)
            {
                _uiWidget = gameObject.GetComponent<UIWidget>();
                Apply();
                _checkWidget = true;
            }

            // _screen holds the size last applied, so Apply runs again only after a resolution
            // change.
            if (Mathf.Abs(_screen.x - Screen.width) > 0.01f || Mathf.Abs(_screen.y - Screen.height) > 0.01f)
            {
                Apply();
            }
        }

        void OnEnable()
        {
            Apply();
        }

        private void Apply()
        {
            float CameraConstant = 1f;

            if (_camera != null)
            {
                // Example: an orthographicSize of 5 gives 5.5, so a 1920-wide screen sets the
                // width to 10560.
                CameraConstant = _camera.orthographicSize * 1.1f;
            }

            if (_uiWidget != null)
            {
                // With a flag off, the current value of that side is kept as it is.
                _uiWidget.width = _changeWidth ? (int)(Screen.width * CameraConstant) : _uiWidget.width;
                _uiWidget.height = _changeHight ? (int)(Screen.height * CameraConstant) : _uiWidget.height;

                _screen.x = Screen.width;
                _screen.y = Screen.height;
            }
            if (_gameObject != null)
            {
                _gameObject.transform.localScale = new Vector3(
                    _changeWidth ? Screen.width*CameraConstant : _gameObject.transform.localScale.x,
                     _changeHight ? Screen.height*CameraConstant : _gameObject.transform.localScale.y,
                     1);
                _screen.x = Screen.width;
                _screen.y = Screen.height;
            }
        }
    }
}
