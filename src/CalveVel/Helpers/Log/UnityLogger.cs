/*
 * Shows an in-game debug overlay that mirrors Unity log messages into a scrollable list of colored
 * labels, and displays the running and minimum frame rate. Init either hooks up the log callback
 * and the four buttons, or, when logging is disabled in the build settings, deactivates the whole
 * object so nothing else runs. Each message goes from LogCallback to AddLogItem, which trims old
 * labels, creates a new one and schedules a relayout. The toggle, clear and close buttons share
 * the _showed flag and use the same end-of-frame UpdatePanel, while Update refreshes the
 * frame-rate labels every frame.
 */
using CalveVel.Helpers.Singleton;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CalveVel.Helpers.Log
{
    public class UnityLogger : PermanentSingleton<UnityLogger>
    {
        private List<KeyValuePair<LogType, string>> _log;

        private bool _showed;

        /// <summary>
        /// Lowest averaged FPS seen since start or since the last reset; starting at 100 means any
        /// average below 100 replaces it.
        /// </summary>
        private int _minFPS = 100;

        private Vector2 _scrollPosition;

        [SerializeField]
        private GameObject _logItemPrefab;

        [SerializeField]
        private UIButton _clearButton;

        [SerializeField]
        private UIButton _closeButton;

        [SerializeField]
        private UIButton _logButton;

        [SerializeField]
        private UIPanel _logPanel;

        [SerializeField]
        private UIScrollView _logScrollView;

        [SerializeField]
        private UITable _logTable;

        [SerializeField]
        private UIButton _resetFPSButton;

        private List<UILabel> _logItems;

        [SerializeField]
        private UILabel _currentFpsLabel;

        [SerializeField]
        private UILabel _minFpsLabel;

        [SerializeField]
        private UILabel _versionLabel;

        private int _fps;

        private float _time ;

        private int _fpsCount;

        /// <summary>
        /// Length in seconds of the averaging window used by Update; after it passes, the average
        /// starts again from the next frame.
        /// </summary>
        private float _maxTime = 0.3f ;

        private int _maxLogItems = 50 ;

        public override void Init()
        {
            base.Init();
            Debug.Log(_versionLabel.text);
            // The lists are created only on this branch, so the handlers that use them can run
            // only when logging is active.
            if (BuildDataSettings.Get.defineLogActive)
            {
                _log = new List<KeyValuePair<LogType, string>>();
                _logItems = new List<UILabel>();
                UnityEngine.Application.RegisterLogCallback(LogCallback);
                _resetFPSButton.onClick.Add(new EventDelegate(ResetFPSOnClick));
                _clearButton.onClick.Add(new EventDelegate(ClearButtonOnClick));
                _closeButton.onClick.Add(new EventDelegate(CloseButtonOnClick));
                _logButton.onClick.Add(new EventDelegate(ShowLogClicked));
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        private void ResetFPSOnClick()
        {
            _minFPS = 100;
        }

        private void CloseButtonOnClick()
        {
            NGUITools.SetActive(_logPanel.cachedGameObject, false);
            _showed = false;
        }

        private void ClearButtonOnClick()
        {
            Clear();
        }

        /// <summary>
        /// Toggles the panel: when hidden it is activated and laid out, otherwise the close handler
        /// hides it. If showing throws, the exception is logged and the panel is still activated
        /// and marked shown, so the next click hides it.
        /// </summary>
        private void ShowLogClicked()
        {
            if (!_showed)
            {
                try
                {
                    NGUITools.SetActive(_logPanel.cachedGameObject, true);
                    UpdatePanel();
                    _showed = true;
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                    NGUITools.SetActive(_logPanel.cachedGameObject, true);
                    _showed = true;
                }
            }
            else
            {
                CloseButtonOnClick();
            }
        }

        private void LogCallback(string condition, string stackTrace, LogType type)
        {
            // The stored entry always keeps the stack trace, while the visible label shows it only
            // for exceptions; other types get the message followed by an empty line.
            _log.Add(new KeyValuePair<LogType, string>(type, string.Format("{0}\n{1}", condition, stackTrace)));
            AddLogItem(type, string.Format("{0}\n{1}", condition, (type != LogType.Exception) ? string.Empty : stackTrace));
        }

        private void Clear()
        {
            for (int i = 0; i < _logItems.Count; i++)
            {
                Destroy(_logItems[i].gameObject);
            }
            _logItems.Clear();
            UpdatePanel();
        }

        private void OnEnable()
        {
            UpdatePanel();
        }

        private void AddLogItem(LogType type, string text)
        {
            int excessCount;
            int i;
            // The check runs before adding, so with 51 labels the excess is 1, the front label is
            // destroyed and removed, and the new label brings the count back to 51.
            if (_logItems.Count > _maxLogItems)
            {
                excessCount = _logItems.Count - _maxLogItems;
                for (i = 0; i < excessCount; i++)
                {
                    Destroy(_logItems[i].cachedGameObject);
                    _logItems.RemoveAt(i);
                }
            }

            GameObject gameObject = NGUITools.AddChild(_logTable.gameObject, _logItemPrefab);
            UILabel component = gameObject.GetComponent<UILabel>();
            component.text = text;
            // Errors, asserts and exceptions are red, warnings yellow and plain logs white; any
            // other type keeps the prefab's color.
            switch (type)
            {
                case LogType.Error:
                case LogType.Assert:
                case LogType.Exception:
                component.color = Color.red;
                break;
                case LogType.Warning:
                component.color = Color.yellow;
                break;
                case LogType.Log:
                component.color = Color.white;
                break;
            }
            // Anchoring both sides to the scroll view stretches the label to its width, inset by 5
            // units on the left and on the right.
            component.rightAnchor.target = _logScrollView.transform;
            component.leftAnchor.target = _logScrollView.transform;
            component.leftAnchor.absolute = 5;
            component.rightAnchor.absolute = -5;
            _logItems.Add(component);

            // Renames every label by reverse position: with three labels, the first in the list
            // becomes "log 0003" and the newest "log 0001".
            for (i = 0; i < _logItems.Count; i++)
            {
                _logItems[i].name = string.Format("log {0}", (_logItems.Count - i).ToString("0000"));
            }
            UpdatePanel();
        }

        private void UpdatePanel()
        {
            StartCoroutine(UpdatingPanel());
        }

        /// <summary>
        /// Waits until the end of the frame, so the table repositions children created or destroyed
        /// during this frame, then updates the scroll view to match.
        /// </summary>
        private IEnumerator UpdatingPanel()
        {
            yield return new WaitForEndOfFrame();
            _logTable.Reposition();
            _logScrollView.UpdatePosition();
        }

        private void Update()
        {
            // Accumulates elapsed time; once it passes _maxTime, the running average and its
            // sample count start over, so the shown FPS covers only the latest window.
            _time += UnityEngine.Time.deltaTime;
            if (_time > _maxTime)
            {
                _time = 0f;
                _fpsCount = 0;
                _fps = 0;
            }
            int frameFps = (int)(1 / UnityEngine.Time.deltaTime);
            // Incremental mean of per-frame rates, truncated to int: frames at 60 fps and then 30
            // fps give 60, then (60*1+30)/2 = 45.
            _fps = (int)((float)(_fps * _fpsCount + frameFps) / (float)(_fpsCount + 1));
            _fpsCount++;

            if (_fps < _minFPS) {
                _minFPS = _fps;
            }

            _currentFpsLabel.text = string.Format("FPS : {0}", _fps.ToString("D"));
            _minFpsLabel.text = string.Format("min : {0}", _minFPS.ToString("D"));
        }
    }
}
