/*
 * Keeps a queue of pending tutorial names and a list of finished ones, and starts a queued
 * tutorial through a factory-built controller only when none is in progress. Start messages add
 * names to the queue. A scene-state check message on the menu scene binds UI holders to the
 * command controller and then resumes or starts a tutorial. Controller events save progress after
 * each step; when a tutorial ends, its name is recorded, a completion message is posted and the
 * next queued name starts. Call Init right after Create: it clears and refills the lists from
 * storage, so names queued before it would be dropped.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.Interfaces;
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.StorageManager;
using Assets.Scripts.TutorialSystem.EventMessage;
using Assets.Scripts.TutorialSystem.Factory;
using Assets.Scripts.TutorialSystem.StaticData;
using Assets.Scripts.TutorialSystem.View;
using BubbleBirds5.Controller;
using QuestSystem.EventMessage;
using UnityEngine;
using CalveVel.Controller;

namespace Assets.Scripts.TutorialSystem.Base
{
    public class TutorialManager : ITutorialManager, IHandleEventMessage<StartTutorialMessage>,
        IHandleEventMessage<CheckEventStateMessage>, IApplicationPauseable
    {
        #region fields

        /// <summary>
        /// Names of finished tutorials, matched by exact string; a name here is never queued again.
        /// </summary>
        private readonly List<string> _completedTutorials = new List<string>();
        private readonly ITutorialController _tutorialController;
        /// <summary>
        /// Pending names in arrival order; UpdateProgress always takes index 0, so the earliest
        /// request starts first.
        /// </summary>
        private readonly List<string> _tutorialQueue = new List<string>();

        /// <summary>
        /// Static data of the tutorial last started or restored; set only by
        /// PrepareTutorialStaticData and read by IsTutorialInProgress and TakeUpTutorial.
        /// </summary>
        private TutorialStaticData _currentTutorialData;
        /// <summary>
        /// Saved in-progress state restored by Init and held until the menu scene is ready; while
        /// non-null, a resume takes priority over starting queued tutorials.
        /// </summary>
        private TutorialState _tutorialStateToResume;
        private readonly ITutorialCommandController _tutorialCommandController;

        private bool _logEnabled;

        #endregion

        #region methods

        /// <summary>
        /// The command controller is created first because the tutorial controller is built from
        /// it, and SubscribeToController needs _tutorialController already assigned.
        /// </summary>
        private TutorialManager()
        {
            _tutorialCommandController = TutorialFactory.Controllers.CreateTutorialCommandController();
            _tutorialController = TutorialFactory.Controllers.CreateController(_tutorialCommandController);
            SubsribeToEventMessage();
            SubscribeToController();
        }

        /// <summary>
        /// Set to InProgress when UpdateProgress starts a queued tutorial, to Waiting on completion
        /// or an empty queue, and restored from storage by Init.
        /// </summary>
        public ManagerState ManagerState { get; private set; }

        public static TutorialManager Create()
        {
            return new TutorialManager();
        }

        /// <summary>
        /// A null result from storage leaves the empty lists and default state untouched.
        /// </summary>
        public void Init()
        {
            var state = LoadStorageState();
            InitTutorialManager(state);
        }

        public bool IsTutorialCompleted(string name)
        {
            var result = _completedTutorials.Contains(name);
            return result;
        }

        /// <summary>
        /// Saves progress; GetState includes the tutorial's own state only while the manager is
        /// InProgress.
        /// </summary>
        public void Pause()
        {
            SaveStorageState();
        }

        /// <summary>
        /// Queues the tutorial unless it is finished, already queued or running, so repeated start
        /// messages never duplicate it. A new tutorial only starts here when nothing is in
        /// progress and the map, whose tutorial panel shows its elements, is on; otherwise it
        /// waits until the current one completes or the map is loaded.
        /// </summary>
        public void Handle(object sender, StartTutorialMessage eventMessage)
        {
            if (_logEnabled)
            {
                Debug.LogFormat("[{0}] Handle - OK, tutorialName: {1}", GetType().Name, eventMessage.TutorialName);
            }

            if (IsNeedToAddTutorial(eventMessage.TutorialName))
            {
                _tutorialQueue.Add(eventMessage.TutorialName);
            }

            if (ManagerState == ManagerState.InProgress || NavigationManager.Instance.CurrentTypeScene != global::CalveVel.Application.TypeScenes.menu) return;
            UpdateProgress();
        }

        /// <summary>
        /// The command controller's views are bound only when the current scene is the menu scene;
        /// then the tutorial restored in progress resumes, or the queued ones start.
        /// </summary>
        public void Handle(object sender, CheckEventStateMessage eventMessage)
        {
            if (_logEnabled)
            {
                Debug.LogFormat("[{0}] Handle SceneLoadCompleteMessage: {1}", GetType().Name, NavigationManager.Instance.CurrentTypeScene);
            }
            if (NavigationManager.Instance.CurrentTypeScene != global::CalveVel.Application.TypeScenes.menu) return;
            InitCommandControllerView();
            TakeUpTutorial();
        }

        #region private

        private StorageState GetState()
        {
            // A pending resume state is used before querying the controller, so saving before the
            // menu scene resumes it writes the restored state back unchanged; no tutorial state is
            // saved when not InProgress.
            var tutorialState = ManagerState == ManagerState.InProgress ? _tutorialStateToResume ?? _tutorialController.GetState() : null;

            var state = new StorageState();
            state.ManagerState = ManagerState;
            // These assignments share the manager's live lists rather than copies, so the record
            // reflects any later change to them.
            state.CompletedTutorials = _completedTutorials;
            state.TutorialQueue = _tutorialQueue;
            state.TutorialState = tutorialState;

            return state;
        }

        /// <summary>
        /// Replaces in-memory lists with the stored ones. A saved InProgress tutorial is kept to
        /// resume from its stored state instead of being restarted, on the map (TakeUpTutorial).
        /// </summary>
        private void InitTutorialManager(StorageState state)
        {
            if (state == null) return;

            ManagerState = state.ManagerState;

            _tutorialQueue.Clear();
            _tutorialQueue.AddRange(state.TutorialQueue);

            _completedTutorials.Clear();
            _completedTutorials.AddRange(state.CompletedTutorials);

            if (state.ManagerState == ManagerState.InProgress)
            {
                // Static data is loaded now so TakeUpTutorial can hand it to the controller
                // together with the saved state.
                PrepareTutorialStaticData(state.TutorialState.Name);
                _tutorialStateToResume = state.TutorialState;
            }
        }

        /// <summary>
        /// On the map: the tutorial restored in progress resumes; with none running, the next
        /// queued tutorial, if any, begins.
        /// </summary>
        private void TakeUpTutorial()
        {
            if (_tutorialStateToResume != null)
            {
                var state = _tutorialStateToResume;
                // Cleared before Init so a later scene check cannot resume the same tutorial a
                // second time.
                _tutorialStateToResume = null;
                _tutorialController.Init(state, _currentTutorialData);
            }
            else if (ManagerState != ManagerState.InProgress)
            {
                UpdateProgress();
            }
        }

        private StorageState LoadStorageState()
        {
            var storageState = StorageManager.StorageManager.Tutorial.LoadStateFromFile();
            return storageState;
        }

        private void SaveStorageState()
        {
            var state = GetState();
            StorageManager.StorageManager.Tutorial.SaveStateToFile(state);
        }

        private void SubsribeToEventMessage()
        {
            EventNotificationSystem.EventNotificationSystem.Global.Subscribe<StartTutorialMessage>(this);
            EventNotificationSystem.EventNotificationSystem.Global.Subscribe<CheckEventStateMessage>(this);
        }

        private void UnsubscribeFromEventMessage()
        {
            EventNotificationSystem.EventNotificationSystem.Global.Unsubscribe<StartTutorialMessage>(this);
            EventNotificationSystem.EventNotificationSystem.Global.Unsubscribe<CheckEventStateMessage>(this);
        }

        private void SubscribeToController()
        {
            _tutorialController.OnStepCompleteEvent += OnTutorialStepCompleteHandler;
            _tutorialController.OnTutorialCompleteEvent += OnTutorialCompleteHandler;
        }

        private void UnsubscribeFromController()
        {
            _tutorialController.OnStepCompleteEvent -= OnTutorialStepCompleteHandler;
            _tutorialController.OnTutorialCompleteEvent -= OnTutorialCompleteHandler;
        }

        private void OnTutorialStepCompleteHandler(TutorialStaticData staticData, int step)
        {
            if (_logEnabled)
            {
                Debug.LogFormat("[{0}] OnTutorialStepCompleteHandler - OK, tutorialName: {1}, step: {2}", GetType().Name,
                    staticData.Name, step);
            }
            // Saves after each step so the stored state follows the controller's progress.
            SaveStorageState();
        }

        private void OnTutorialCompleteHandler(TutorialStaticData staticData)
        {
            if (_logEnabled)
            {
                Debug.LogFormat("[{0}] OnTutorialStepCompleteHandler - OK, tutorialName: {1}", GetType().Name,
                    staticData.Name);
            }
            // Recorded and set to Waiting before saving, so the saved state no longer shows this
            // tutorial in progress; UpdateProgress then starts the next queued name or stays
            // Waiting.
            _completedTutorials.Add(staticData.Name);
            ChangeManagerState(ManagerState.Waiting);
            SaveStorageState();
            EventNotificationSystem.EventNotificationSystem.Global.Post(this, new TutorialCompleteMessage(staticData.Name));
            UpdateProgress();
        }

        private void ChangeManagerState(ManagerState state)
        {
            ManagerState = state;
        }

        /// <summary>
        /// Example: with completed {A}, queue {B} and C running, only a name other than A, B and C
        /// returns true.
        /// </summary>
        private bool IsNeedToAddTutorial(string tutorialName)
        {
            var result = !_completedTutorials.Contains(tutorialName) &&
                         !_tutorialQueue.Contains(tutorialName) &&
                         !IsTutorialInProgress(tutorialName);
            return result;
        }

        private bool IsTutorialInProgress(string tutorialName)
        {
            var result = ManagerState == ManagerState.InProgress && _currentTutorialData.Name.Equals(tutorialName);
            return result;
        }

        /// <summary>
        /// Example: queue [B, D] starts B, sets InProgress and leaves [D]; an empty queue sets
        /// Waiting.
        /// </summary>
        private void UpdateProgress()
        {
            if (_tutorialQueue.Count > 0)
            {
                var tutorialName = _tutorialQueue[0];
                // Remove drops the first matching entry, which is the one at index 0.
                _tutorialQueue.Remove(tutorialName);

                ChangeManagerState(ManagerState.InProgress);

                PrepareTutorialStaticData(tutorialName);
                StartTutorial(_currentTutorialData);
            }
            else
            {
                ChangeManagerState(ManagerState.Waiting);
            }
        }

        private void PrepareTutorialStaticData(string tutorialName)
        {
            _currentTutorialData = StorageManager.StorageManager.Tutorial.LoadStaticData(tutorialName);
        }

        private void StartTutorial(TutorialStaticData staticData)
        {
            _tutorialController.StartTutorial(staticData);
        }

        /// <summary>
        /// With no UIController this returns silently; with either holder missing it logs an error
        /// and returns, leaving the command controller unbound.
        /// </summary>
        private void InitCommandControllerView()
        {
            if (!UIController.Exist) return;

            var tutorialPanelHolder = UIController.Instance.Get<TutorialPanelHolder>();
            if (tutorialPanelHolder == null)
            {
                Debug.LogErrorFormat("[{0}] InitCommandControllerView: TutorialPanelHolder can't find", GetType().Name);
                return;
            }
            var tutorialElementHolder = UIController.Instance.Get<TutorialElementHolder>();
            if (tutorialElementHolder == null)
            {
                Debug.LogErrorFormat("[{0}] InitCommandControllerView: TutorialElementHolder can't find", GetType().Name);
                return;
            }

            _tutorialCommandController.Init(tutorialPanelHolder, tutorialElementHolder);
        }

        #endregion

        #endregion
    }
}
