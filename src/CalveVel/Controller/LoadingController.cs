/*
 * Counts requests to show a loading screen: each Show adds a tag and raises a counter, and each
 * Hide removes one tag and lowers the counter. The view is shown on the first request and hidden
 * only when the counter falls to zero or below. While the screen is up, a coroutine measures
 * seconds since the last show or progress update and sets a freeze flag once the timeout passes.
 * When the app is paused with that flag set, it logs an exception carrying the accumulated
 * Show/Hide trace. It also reports global show/hide events and fills two debug labels, one from
 * build settings and one from key/value pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BubbleBirds5.Logger;
using BubbleBirds5.ProgressBar.Logic;
using Facebook.Unity;
using UnityEngine;
using CalveVel.Helpers.Http;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF;
using CalveVel.View;
using BubbleBirds5.GlobalEvents;

namespace CalveVel.Controller
{
    /// <summary>
    /// Контроллер загрузочного экрана
    /// </summary>
    public class LoadingController : PermanentSingleton<LoadingController>
    {
        /// <summary>
        /// Tags of Show calls not yet matched by a Hide, in call order. Duplicates are allowed and
        /// Hide removes one occurrence. Whether the screen is visible depends on _showCount, not on
        /// this list.
        /// </summary>
        [SerializeField] private List<string> tagsForShowLoading = new List<string>();

        /// <summary>
        /// Seconds without a show, resume or UpdatePercent after which StartTimeoutCounter sets the
        /// freeze flag.
        /// </summary>
        private const int DISPLAY_TIMEOUT = 20;
        /// <summary>
        /// Replaces a null or empty tag in both Show and Hide, so a pair of calls with empty
        /// arguments still matches the same entry.
        /// </summary>
        private const string DEFAULT_TAG = "CommonTag";

        /// <summary>
        /// Invoked synchronously when the screen starts hiding, before the delayed View.Hide in
        /// DelayHideView runs.
        /// </summary>
        public Action HideFinished;
        
        /// <summary>
        /// Show calls minus Hide calls. HideInner resets it to zero once it reaches zero or below,
        /// so an extra Hide does not leave it negative for the next Show.
        /// </summary>
        [SerializeField]
        private int _showCount;        
        [SerializeField] private LoadingViewBase _loadingView;
        [SerializeField] private GameObject debugInfoPanel;
        [SerializeField] private UILabel lbDebugInfo;
        [SerializeField] private UILabel _lbDebugLog;
        [SerializeField] private GameObject btnDebug;

        /// <summary>
        /// Handle of the running timeout loop. It is started by ShowInner or on resume, and stopped
        /// on hide or pause.
        /// </summary>
        private Coroutine _timeoutCoroutine;
        private LoadingInfoModel _info;
        /// <summary>
        /// Pairs rendered one per line into the debug log label by UpdateLogValues.
        /// </summary>
        private Dictionary<string, string> _logValues = new Dictionary<string, string>();
        private string _logMessage;
        private object _logArg1;
        private object _logArg2;
        /// <summary>
        /// Trace of Show/Hide calls with the counter after each one. It is cleared when the screen
        /// fully hides and included in the freeze exception.
        /// </summary>
        private string _storedMessage;
        /// <summary>
        /// Moment the timeout is measured from. It is reset on show, on every UpdatePercent and on
        /// resume, so steady progress updates keep the freeze flag from being set.
        /// </summary>
        private long _storedTime;
        public bool Showed {
            get => _isShowed;
            set => _isShowed = value;
        }

        private bool _isShowed;
        //Флаг, показывает, что при передачи приложения в фон, был тайм-аут окна загрузки
        private bool _loadingFreezeCheck;
        private Melteria.Logger.Logic.LogProvider.CustomLogProvider _logger;
        private Melteria.Logger.Logic.ILogFilter _logFilter;
        private bool _enableLog;

        /// <summary>
        /// The setter runs RemoveHandlers against the old view before storing the new one, then
        /// SetHandlers against the new one.
        /// </summary>
        public LoadingViewBase View {
            get => _loadingView;
            set {
                RemoveHandlers();
                _loadingView = value;
                SetHandlers();
            }
        }

        /// <summary>
        /// Resets the tag list and counter, so the screen counts as unrequested after Init. The
        /// debug panels are filled here, which needs the serialized labels and panels assigned.
        /// </summary>
        public override void Init()
        {
            _logger = BubbleBirds5.Logger.LoggerController.Instance.Logger;
            _logFilter = BubbleBirds5.Logger.LoggerController.Instance.LogFilter;
            tagsForShowLoading.Clear();
            _showCount = 0;
            InitDebugInfo();
            UpdateLogValues();
        }

        /// <summary>
        /// Запрос на отображение лоадинга
        /// </summary>
        public void Show(string objectShow, string method, bool showPhrases = true)
        {
            // Null or empty tags fall back to DEFAULT_TAG, so a later Hide with the same empty
            // argument removes the same entry.
            if (string.IsNullOrEmpty(objectShow))           {
                objectShow = DEFAULT_TAG;
            }

            if (!string.IsNullOrEmpty(objectShow.ToString()))
            {
                tagsForShowLoading.Add(objectShow.ToString());
            }
            else
            {
                DebugLog("No current tag show: {0}", objectShow);                
            }
			// ShowInner raises the counter even when the screen is already visible. Only the first
			// call made while hidden shows the view, so showPhrases from later calls has no
			// effect.
			ShowInner(showPhrases);
			DebugLog("LoadingController show : {0} - {1}", objectShow, _showCount);
            // Appends the counter value after the increment, e.g. the first request from a hidden
            // state adds "Show(NavigationManager.ChangeScene, True), count = 1".
            _storedMessage = $"{_storedMessage}\nShow({objectShow}.{method}, {showPhrases}), count = {_showCount}";
        }

        /// <summary>
        /// Запрос на снятие лоадинга
        /// </summary>
        public void Hide(string objectShow, string method)
        {
            if (string.IsNullOrEmpty(objectShow))
            {
                objectShow = DEFAULT_TAG;
            }

	        if (!string.IsNullOrEmpty(objectShow.ToString()))
	        {
		        // List.Remove drops only the first matching tag. An unknown tag is only logged;
		        // HideInner below lowers the counter whether or not the tag was found.
		        if (tagsForShowLoading.Contains(objectShow.ToString()))
			        tagsForShowLoading.Remove(objectShow.ToString());
		        else
			        DebugLog("No current tag hide: {0}", objectShow);
	        }

	        HideInner();
			DebugLog("LoadingController hide : {0} - {1}", objectShow, _showCount);
            // If this Hide brought the counter to zero, HideInner has already emptied the trace,
            // so this line, ending in "count = 0", starts the next trace.
            _storedMessage = $"{_storedMessage}\nHide({objectShow}.{method}), count = {_showCount}";
        }

        /// <summary>
        /// Отобразить отладочные данные
        /// </summary>
        public void ShowLog(string key, string value)
        {
            // Adds or overwrites the value for the key, then rebuilds the whole label.
            _logValues[key] = value;
            UpdateLogValues();
        }

        /// <summary>
        /// Отобразить отладочные данные
        /// </summary>
        public void HideLog(string key)
        {
            // A key that is not present is a no-op.
            if (_logValues.ContainsKey(key))
            {
                _logValues.Remove(key);
            }
        }

        /// <summary>
        /// Обновить процент заполнения
        /// </summary>
        public void UpdatePercent(string value)
        {
            // Moves the timeout reference to now, so every progress update grants another full
            // DISPLAY_TIMEOUT window. View must be non-null here.
            _storedTime = Utilities.TotalSeconds(DateTime.Now);
            View.UpdatePercent(value);
        }

        /// <summary>
        /// Отобразить загрузочный экран
        /// </summary>
        private void ShowInner(bool showPhrases = true)
        {
            // Only the change from hidden to shown starts the timer, shows the view and reports
            // ChangeShowLoading(true). With a null view nothing is shown, but the counter still
            // grows below.
            if (View != null && !Showed)
            {
                if (_enableLog)
                {
                    _logger.LogFormat(this, "Start pause timer");
                }
                // Set before the coroutine starts, because its first loop check runs immediately
                // and reads this value.
                _storedTime = Utilities.TotalSeconds(DateTime.Now);
                _timeoutCoroutine = StartCoroutine(StartTimeoutCounter());
                Showed = true;
                View.Show(_info, showPhrases);
                
                var loadingEvent = new GE_Common.ChangeShowLoading();
                loadingEvent.isShow = true;
                GEvents.Report(loadingEvent);
            }

            ++_showCount;            
        }

        private void SetHandlers()
        {
            if (View != null)
            {
            }
        }

        private void RemoveHandlers()
        {
            if (View != null)
            {
            }
        }

        private void UpdateView()
        {
            if (View != null)
            {
                if (!Showed)
                {
                    _loadingView.Show(_info);
                }
                else
                {
                    _loadingView.Hide();
                }
            }
        }

        /// <summary>
        /// Снять загрузочный экран, если он более не нужен
        /// </summary>
        private void HideInner() {
            // Example: two Show calls give 2. The first Hide leaves 1 and nothing happens; the
            // second gives 0 and the screen hides. A Hide at 0 gives -1, which also enters this
            // branch and is reset to 0.
            --_showCount;
            if (_showCount <= 0) {
                if (View != null && Showed) {
                    // Showed is cleared at once, while the view hides 0.05 s later. A Show in that
                    // gap sets Showed again, and DelayHideView then leaves the view up.
                    Showed = false;
                    StartCoroutine (DelayHideView ());
                    if (HideFinished != null) {
                        HideFinished ();
                    }
                    
                    var loadingEvent = new GE_Common.ChangeShowLoading();
                    loadingEvent.isShow = false;
                    GEvents.Report(loadingEvent);

                    // Stops the timeout loop so the freeze flag cannot be set after the screen is
                    // gone.
                    StopCoroutine(_timeoutCoroutine);
                }
                // Clears the counter, the trace and the freeze flag so the next show cycle starts
                // fresh.
                _showCount = 0;
                _storedMessage = string.Empty;
                _loadingFreezeCheck = false;
            }
        }

        /// <summary>
        /// LoadingHideComplete is reported after the delay even when a Show in between kept the
        /// view visible.
        /// </summary>
        private IEnumerator DelayHideView() {
            yield return new WaitForSeconds (0.05f);
            if (!Showed) {
                View.Hide ();
            }
            GEvents.Report(new GE_Common.LoadingHideComplete());
        }

        /// <summary>
        /// Обновить отладочные данные
        /// </summary>
        private void UpdateLogValues()
        {
            // Example: pairs a=1 and b=2 render as "a : 1\nb : 2\n", in dictionary enumeration
            // order. An empty dictionary leaves the label empty.
            string logText = string.Empty;
            foreach (var log in _logValues)
            {
                logText += string.Format("{0} : {1}\n", log.Key, log.Value);
            }
            _lbDebugLog.text = logText;
        }

        /// <summary>
        /// Логгирование внутренних событий загрузочного окна
        /// </summary>
        private void DebugLog(string logMessage, object logArg1, object logArg2 = null, bool forseMode = false)
        {
            // Formats only with arguments that are non-null. With logArg1 null, the template is
            // logged as is, placeholders included; a template using {1} needs logArg2 as well.
            string message = logMessage;
            if (logArg1 != null)
            {
                if (logArg2 != null)
                {
                    message = string.Format(message, logArg1, logArg2);
                }
                else
                {
                    message = string.Format(message, logArg1);
                }
            }

            // Forced mode logs under the "#ExtendedLoading" tag and appends the outstanding tags
            // joined by " | ", e.g. "NavigationManager | CommonTag".
            if (!forseMode)
            {
                _logger.LogFormat(this, message);
            }
            else
            {
                var tags = string.Empty;
                for (int i = 0; i < tagsForShowLoading.Count; i++)
                {
                    tags += i > 0 ? " | " : string.Empty;
                    tags += tagsForShowLoading[i];
                }
                _logger.LogFormat("#ExtendedLoading", this, "LoadingController {0} >>>>>\n{1}", message, tags);
            }
        }        

       /// <summary>
       /// Example: bundleVersion "1.2.3" with bundleVersionCode 45 gives "1.2.3(45)".
       /// </summary>
       private string BuildVersion
       {
            get
            {
                return string.Format("{0}({1})", BuildDataSettings.Get.bundleVersion, BuildDataSettings.Get.bundleVersionCode);
            }
        }


        /// <summary>
        /// Collects one label for each enabled test or debug build flag. If any is set, the label
        /// is prefixed with version, test version info and build time, and the panel is shown;
        /// otherwise the label is emptied and the panel hidden.
        /// </summary>
        private void InitDebugInfo()
        {
            var infos = new List<string>();
            if (BuildDataSettings.Get.useTestServer)
            {
                // Skips the first 16 characters of the URL constant and keeps the text up to the
                // next dot. A URL with no dot after that point makes Substring throw.
                string serverName = XSFProfileConsts.XSF_PROFILE_ACTION_1_URL.Substring(16);
                serverName = serverName.Substring(0, serverName.IndexOf(".", StringComparison.Ordinal));
                infos.Add(string.Format("Test server {0}", serverName));
            }
            if (!BuildDataSettings.Get.useAssetBundle)
            {
                infos.Add("Local assets");
            }
            if (BuildDataSettings.Get.openAllLevel)
            {
                infos.Add("Open levels");
            }
            if(BuildDataSettings.Get.isActiveConsole)
            {
                infos.Add("Console");
            }
            if (BuildDataSettings.Get.analyticsTest)
            {
                infos.Add("TestAlaytics");
            }
            if (BuildDataSettings.Get.showBtnDebug)
            {
                infos.Add("Debug");
            }
            if (BuildDataSettings.Get.fakePurchesEnable)
            {
                infos.Add("Fake Purches");
            }
            if (BuildDataSettings.Get.isSandboxAppsFlayer)
            {
                infos.Add("SandboxAppsFlayer");
            }
            if (BuildDataSettings.Get.useTestConfig)
            {
                infos.Add("TestConfig");
            }
            if (BuildDataSettings.Get.showFPS)
            {
                infos.Add("FPS");
            }

            // The debug button follows showBtnDebug alone, independently of whether the info panel
            // is shown.
            NGUITools.SetActive(btnDebug, BuildDataSettings.Get.showBtnDebug);

            var debugInfo = string.Empty;
            for (var i = 0; i < infos.Count; i++)
            {
                // Joins the labels with " | ", e.g. "Local assets | FPS".
                debugInfo += i > 0 ? " | " : string.Empty;
                debugInfo += infos[i];
            }

            if (!string.IsNullOrEmpty(debugInfo))
            {
                debugInfo = $"{BuildVersion} | {BuildDataSettings.Get.versionInfoForTest} | {BuildDataSettings.Get.timeBuild} | {debugInfo}";
            }

            lbDebugInfo.text = debugInfo;
            debugInfoPanel.SetActive(infos.Count > 0);
        }

        /// <summary>
        /// Начать отслеживание тайм-аута окна загрузки
        /// </summary>
        private IEnumerator StartTimeoutCounter()
        {
            // Polls once a second. UpdatePercent can move _storedTime forward, so the loop ends
            // only after DISPLAY_TIMEOUT quiet seconds: with a last update at t=100, the first
            // check at t≥120 exits.
            while (Utilities.TotalSeconds(DateTime.Now) - _storedTime < DISPLAY_TIMEOUT)
            {
                _logger.LogFormat(this, "Wait {0} ... ", Utilities.TotalSeconds(DateTime.Now) - _storedTime);
                yield return new WaitForSeconds(1f);
            }
            // Read only in OnApplicationPause, and cleared when the screen fully hides.
            _loadingFreezeCheck = true;
        }

        /// <summary>
        /// On resume with outstanding requests, restarts the timer from now so background time is
        /// not counted. On pause, stops the timer and, if the timeout had passed, logs an exception
        /// with elapsed seconds, active scene and trace, then writes a forced log line with the
        /// outstanding tags.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (!pause)
            {
                if(_showCount > 0)
                {
                    _logger.LogFormat(this, "Resume pause timer");
                    _storedTime = Utilities.TotalSeconds(DateTime.Now);
                    _timeoutCoroutine = StartCoroutine(StartTimeoutCounter());
                }
            } else {
                StopCoroutine(_timeoutCoroutine);
                if (_loadingFreezeCheck)
                {
                    UnityEngine.Debug.LogException(new Exception(string.Format("Loading screen freeze ({0} seconds)! {1}, {2}", Utilities.TotalSeconds(DateTime.Now) - _storedTime,UnityEngine.SceneManagement.SceneManager.GetActiveScene().name,  _storedMessage)));
                    DebugLog(_logMessage, _logArg1, _logArg2, true);
                }
            }
        }
    }
}
