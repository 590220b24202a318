/*
 * Loads scenes asynchronously and keeps a stack of scene names for back navigation. Next pushes a
 * name and loads it, while Back pops the current entry and loads the new top. Every load goes
 * through ChangeScene, which clears popups, requests the loading screen and starts
 * WaitingLoadScene. That coroutine feeds a progress-bar item, counts loads per scene, reports
 * start and complete events on two event systems, then releases the loading screen. A Hashtable of
 * key/value pairs, plus a one-shot analytics flag and callback consumed by the next completed
 * load, are kept alongside.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.EventNotificationSystem.EventMessage;
using BubbleBirds5.ProgressBar.Logic;
using BubbleBirds5.Logger;
using BubbleBirds5.GlobalEvents;
using Controller;
using Fabric.Crashlytics;
using UnityEngine;
using UnityEngine.SceneManagement;
using CalveVel.Application;
using CalveVel.Helpers.Singleton;
using CalveVel.View.Popups;


namespace CalveVel.Controller
{
    /// <summary>
    /// Навигация по приложению, переключение экранов
    /// </summary>
    public class NavigationManager : PermanentSingleton<NavigationManager>
    {
        /// <summary>
        /// Текущая сцена
        /// </summary>
        public string CurrentScene { get; private set; }

        /// <summary>
        /// Предыдущая сцена
        /// </summary>
        public string PreviousScene { get; private set; }

        /// <summary>
        /// Резервируемое пространство для хранения их временных значений в процессе работы
        /// </summary>
        public Hashtable Context { get; private set; }

        private bool _enableLog;
        /// <summary>
        /// Progress item for the load in flight. It is created only in Next, so Next must run
        /// before any Back, BackAndPop or Reload load, which reuse the last item.
        /// </summary>
        private BubbleBirds5.ProgressBar.Logic.IProgressItem _currentProgress;
        /// <summary>
        /// Set by Back, then invoked and cleared after the next completed load.
        /// </summary>
        private Action _sceneloadedCallback;
        private Melteria.Logger.Logic.LogProvider.CustomLogProvider _logger;
        /// <summary>
        /// The top entry is the scene last requested through Next, or the one Back returned to.
        /// </summary>
        private Stack<string> _scenesStack = new Stack<string>();
        /// <summary>
        /// Number of completed loads per scene name, read by IsFirstTime.
        /// </summary>
        private Dictionary<string,int> _scenesLoadDictionary = new Dictionary<string, int>();
        /// <summary>
        /// One-shot flag set by SetupInitialLoadingLogData and cleared once the next completed load
        /// has logged its analytics step.
        /// </summary>
        private bool _needLogEvent;
        private int _logStepNumber;

        public TypeScenes CurrentTypeScene {
            get { return ApplicationInfo.GetTypeScene(CurrentScene); }
        }

        /// <summary>
        /// True before any load completes, or when the current scene has been loaded exactly once.
        /// After returning to the menu a second time, its count is 2 and this is false.
        /// </summary>
        public bool IsFirstTime
        {
            get
            {
                if(string.IsNullOrEmpty(CurrentScene) || !_scenesLoadDictionary.ContainsKey(CurrentScene))
                {
                    return true;
                }
                return _scenesLoadDictionary[CurrentScene] == 1;
            }
        }

        /// <summary>
        /// False from the start of WaitingLoadScene until one frame after the load is done.
        /// </summary>
        public bool IsCompleteLoadScene { get; private set; }

        /// <summary>
        /// Context is created here, so the context methods need Init to have run first.
        /// </summary>
        public override void Init()
        {
            _logger = LoggerController.Instance.Logger; 
            IsCompleteLoadScene = true;
            base.Init();
            Context = new Hashtable();
        }

        /// <summary>
        /// The new progress item is added to the transition group for the scene's type before the
        /// load starts.
        /// </summary>
        public void Next(string sceneName)
        {
            var progressGroup = GetGroupProgress(sceneName);
            _currentProgress = new SimpleProgress(ProgressType.navigationManager);
            progressGroup.AddProgress(_currentProgress);

            AddSceneToStack(sceneName);
            // ChangeScene receives the entry just pushed.
            ChangeScene(_scenesStack.Peek());
        }

        /// <summary>
        /// Добавить переключение сцены в стек
        /// </summary>
        public void AddSceneToStack(string sceneId)
        {
            // PreviousScene becomes the old top before the push; the first push leaves it
            // unchanged.
            if(_scenesStack.Count > 0)
            {
                PreviousScene = _scenesStack.Peek();
            }
            _scenesStack.Push(sceneId);
        }

        /// <summary>
        /// Установить константные параметры для логгирования
        /// </summary>
        public void SetupInitialLoadingLogData(int stepNumber, bool needLog)
        {
            // Both values are consumed by the next completed load only.
            _needLogEvent = needLog;
            _logStepNumber = stepNumber;
        }

        /// <summary>
        /// Загрузить сцену
        /// </summary>
        /// <param name="sceneName"></param>
        private void ChangeScene(string sceneName)
        {
            // Popups are cleared before the loading screen is requested. The try covers only
            // exceptions thrown synchronously by Show and StartCoroutine, not ones raised later
            // inside the coroutine.
            PopupsContainer.Instance.Clear();
            try
            {
                // This Show is matched by the Hide in WaitingLoadScene, which runs only once the
                // load completes.
                LoadingController.Instance.Show("NavigationManager", "ChangeScene");
                StartCoroutine(WaitingLoadScene(sceneName));
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError(ex.Message);
            }
        }

        /// <summary>
        /// Получить группу прогресса сцены
        /// </summary>
        private ProgressGroup GetGroupProgress(string sceneName)
        {
            // Menu and game scenes use the matching transition group from the LoadingProgress
            // item. Any other scene type, or a missing LoadingProgress or sub-item, gets a new
            // standalone ProgressGroup. A found item that is not a ProgressGroup makes the cast
            // throw.
            IProgressItem progressGroup = null;
            var loadingGroup = (LoadingProgress) ProgressBarController.Instance.GetProgressItem(ProgressType.LoadingProgress);
            if (loadingGroup != null)
            {
                switch (ApplicationInfo.GetTypeScene(sceneName))
                {
                    case TypeScenes.menu:
                        progressGroup = loadingGroup.GetProgressItem(ProgressType.transitionToMenu);
                        break;
                    case TypeScenes.game:
                        progressGroup = loadingGroup.GetProgressItem(ProgressType.transitionToGame);
                        break;
                }
            }

            return progressGroup == null
                ? (ProgressGroup) new ProgressGroup(ProgressType.navigationManager, 1)
                : (BubbleBirds5.ProgressBar.Logic.ProgressGroup) progressGroup;
        }

        /// <summary>
        /// Ожидание загрузки сцены
        /// </summary>
        private IEnumerator WaitingLoadScene(string sceneName)
        {
            IsCompleteLoadScene = false;

            if (_enableLog)
            {
                UnityEngine.Debug.LogFormat("Start load scene {0} loaded", sceneName);
            }

            // Waits for the end of the frame, so the loading screen requested in ChangeScene is
            // rendered before the events and the scene load start.
            yield return new WaitForEndOfFrame();

            // Records the scene being loaded as a Crashlytics key, so crash reports carry it.
            Crashlytics.SetKeyValue("LoadScene", sceneName);

            GE_Common.SceneLoadStart sceneLoadStart = new GE_Common.SceneLoadStart();
            sceneLoadStart.nameLevel = sceneName;
            GEvents.Report(sceneLoadStart);
            
            //EventNotificationSystem.Global call for subscribed controllers 
            EventNotificationSystem.Global.Post(this, new SceneLoadStartMessage(sceneName));
                
            var operation = SceneManager.LoadSceneAsync(sceneName);

            // With activation allowed, the scene activates as soon as it has loaded.
            operation.allowSceneActivation = true;
            while (true)
            {
                // Scaled by 0.9: the reported value goes from 0 up to 0.9 × progress, e.g. 0.81
                // when the operation reports 0.9, and is set to exactly 1 once isDone.
                _currentProgress.UpdateProgress(operation.progress * .9f);
                // Waits one frame before checking isDone, so progress is reported at least once
                // per load.
                yield return 0;
                if (operation.isDone)
                {
                    _currentProgress.UpdateProgress(1);
                    
                    // The first load of a scene stores 1; a reload or return raises it to 2, 3 and
                    // so on.
                    if(!_scenesLoadDictionary.ContainsKey(sceneName))
                    {
                        _scenesLoadDictionary.Add(sceneName, 1);
                    }
                    else
                    {
                        _scenesLoadDictionary[sceneName] = _scenesLoadDictionary[sceneName] + 1;
                    }
                    // CurrentScene changes only after the load is done, so during loading it still
                    // names the old scene.
                    CurrentScene = sceneName;
                    // IsCompleteLoadScene turns true one frame later than CurrentScene changes.
                    yield return new WaitForEndOfFrame();
                    IsCompleteLoadScene = true;
                    
                    if (_enableLog)
                    {
                        UnityEngine.Debug.LogFormat("Complete load scene {0} loaded", sceneName);
                    }
                    
                    // The analytics step is logged once, after the first completed load following
                    // SetupInitialLoadingLogData.
                    if (_needLogEvent)
                    {
                        AnalyticsController.Instance.LogInitalLoading("SceneWasLoaded", _logStepNumber);
                        _needLogEvent = false;
                    }
                    
                    GE_Common.SceneLoadComplete sceneLoadComplete = new GE_Common.SceneLoadComplete();
                    sceneLoadComplete.nameScene = sceneName;
                    sceneLoadComplete.typeScene =  ApplicationInfo.GetTypeScene(sceneName);
                    GEvents.Report(sceneLoadComplete);
                    
                    // The GEvents completion is reported before the loading screen is released,
                    // and the EventNotificationSystem message is posted after.
                    LoadingController.Instance.Hide("NavigationManager", "WaitingLoadScene");
                    
                    EventNotificationSystem.Global.Post(this, new SceneLoadCompleteMessage(sceneName, ApplicationInfo.GetTypeScene(sceneName)));
                    
                    // The Back callback runs once and is cleared, so a later load does not call it
                    // again.
                    if (_sceneloadedCallback != null)
                    {
                        _sceneloadedCallback();
                        _sceneloadedCallback = null;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Назад
        /// </summary>
        public void Back(Action sceneloadCallback = null)
        {
            // Pops the current scene and loads the new top without pushing it again. With one
            // entry left, the second Peek throws InvalidOperationException and the catch quits; an
            // empty name at the new top also quits.
            try
            {
                PreviousScene = _scenesStack.Peek();
                _scenesStack.Pop();
                string sceneId = _scenesStack.Peek();

                if (string.IsNullOrEmpty(sceneId))
                {
                    _logger.LogFormat(this, "Trying to back to empty scene");
                    UnityEngine.Application.Quit();
                }
                else
                {
                    _sceneloadedCallback = sceneloadCallback;
                    ChangeScene(sceneId);
                }
            }
            catch (Exception ex)
            {
                _logger.LogFormat(this, "Exception when trying back to previous scene: {0}", ex);
                UnityEngine.Application.Quit();
            }
        }

        /// <summary>
        /// Выйти из игры
        /// </summary>
        public void CloseGame()
        {
            UnityEngine.Application.Quit();
        }

        public void BackAndPop(string sceneName)
        {
            // Removes the top two entries and then loads sceneName without pushing it. These pops
            // are outside the try, so a stack with fewer than two entries throws to the caller.
            _scenesStack.Pop();
            _scenesStack.Pop();

            try
            {
                // A null or empty name quits the application instead of loading.
                if (!string.IsNullOrEmpty(sceneName))
                {
                    ChangeScene(sceneName);
                }
                else
                {
                    UnityEngine.Application.Quit();
                }
            }
            catch (Exception e)
            {
                UnityEngine.Application.Quit();
            }
        }

        /// <summary>
        /// Добавить значение в зарезервированное пространство
        /// </summary>
        public void AddContextValue(object key, object value)
        {
            // An existing key has its value overwritten.
            if (Context.ContainsKey(key))
            {
                Context[key] = value;
            }
            else
            {
                Context.Add(key, value);
            }
        }

        /// <summary>
        /// Получить из зарезервированного пространства
        /// </summary>
        public object GetContextValue(object key)
        {
            // Returns null for a missing key, so a stored null and an absent key look the same to
            // the caller.
            if (Context.ContainsKey(key))
            {
                return Context[key];
            }

            return null;
        }

        /// <summary>
        /// Перезагрузить текущую сцену
        /// </summary>
        public void Reload()
        {
            // Reloads without touching the stack. The load count still grows, so IsFirstTime turns
            // false for this scene.
            ChangeScene(CurrentScene);
        }

        /// <summary>
        /// Удалить объект из зарезервированного пространства
        /// </summary>
        /// <param name="key"></param>
        public void RemoveContextValue(object key)
        {
            // A missing key is a no-op.
            if (Context.ContainsKey(key))
            {
                Context.Remove(key);
            }
        }
    }
}
