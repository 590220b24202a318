/*
 * Drives the quest window view and puts its display into a shared show queue instead of showing it
 * directly. ShowWindow registers ShowWindowInner with ShowQueueController under the key
 * "keyQuestWindow". ShowWindowInner shows the view, hides the animated popup and posts a
 * window-open message, and HideWindow marks the same key as completed. InitInformers must come
 * before InitWindow, which passes the informers to the view and subscribes to its close and
 * objective-info events; those are raised again as QuestWindowHideEvent and
 * ShowObjectiveInfoEvent.
 */
using System;
using Assets.Scripts.QuestSystem.Interfaces;
using Assets.Scripts.QuestSystem.View.Interfaces;
using Assets.Scripts.QuestSystem.View.View;
using Assets.Scripts.View.Window;
using BubbleBirds5.Queue;
using QuestSystem.EventMessage.Analytics;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using CalveVel.View.Popups;

namespace Assets.Scripts.QuestSystem.View.Controllers
{
    public class QuestWindowController : IQuestWindowController, IViewDisposable
    {
        public event Action QuestWindowHideEvent;
        public event Action<IQuestObjectiveInformer> ShowObjectiveInfoEvent;

        private QuestWindowView _questWindowView;

        private IParentalQuestInformer _questInformer;

        private IChainQuestInformer _chainQuestInformer;

        /// <summary>
        /// Set by the first non-forced ShowWindow call; only after that can a non-forced call queue
        /// the window.
        /// </summary>
        private bool _isNeedToShowWindow;

        /// <summary>
        /// Set once ShowWindowInner has run; after that, non-forced ShowWindow calls return without
        /// queueing.
        /// </summary>
        private bool _windowWasShowed;

        private bool _enableLog;


        private QuestWindowController()
        {
        }

        public static IQuestWindowController Create()
        {
            return new QuestWindowController();
        }

        /// <summary>
        /// On a fresh controller, ShowWindow() only sets _isNeedToShowWindow, and a second
        /// ShowWindow() queues the window. Once ShowWindowInner has run, further non-forced calls
        /// return early. A forced call passes both checks and queues each time. showSource is
        /// passed through the queue to ShowWindowInner.
        /// </summary>
        public void ShowWindow(bool force = false, object showSource = null)
        {
            if (!_isNeedToShowWindow && !force)
            {
                _isNeedToShowWindow = true;
                return;
            }

            if (_windowWasShowed && !force) return;

            PermanentSingleton<ShowQueueController>.Instance.RegisterItem(
                "keyQuestWindow",
                ShowWindowInner,
                4,
                showSource);
        }

        /// <summary>
        /// The queue item is reported completed before hiding, even when no view was set. With
        /// needRiseEvent false, the window hides without notifying QuestWindowHideEvent
        /// subscribers.
        /// </summary>
        public void HideWindow(bool needRiseEvent)
        {
            PermanentSingleton<ShowQueueController>.Instance.CompletedItem("keyQuestWindow");

            if (_questWindowView != null)
            {
                _questWindowView.Hide();
            }

            if (needRiseEvent)
            {
                RaiseQuestWindowHideEvent();
            }
        }

        /// <summary>
        /// ClearWindowData and HideObjectives need InitWindow first, because they use the view
        /// without a null check.
        /// </summary>
        public void ClearWindowData()
        {
            _questWindowView.ClearData();
        }

        public void HideObjectives()
        {
            _questWindowView.HideObjectives();
        }

        public void InitInformers(IParentalQuestInformer questInformer, IChainQuestInformer chainQuestInformer)
        {
            _questInformer = questInformer;
            _chainQuestInformer = chainQuestInformer;
        }

        public void InitWindow(QuestWindowView questWindow)
        {
            _questWindowView = questWindow;
            _questWindowView.Init(
                _chainQuestInformer,
                _questInformer
            );

            SubscribeToQuestWindowEvents();
        }

        public void DisposeView()
        {
            UnsubscribeFromQuestWindow();
        }

        private void ShowWindowInner(object showSource)
        {
            _questWindowView.Show(new QuestWindowParam());
            Singleton<PopupAnimatedController>.Instance.Hide();
            _windowWasShowed = true;
            // A null showSource is reported as "TEST"; any other source is reported by its
            // ToString(), for example "QuestButton" from the on-location controller.
            Assets.Scripts.EventNotificationSystem.EventNotificationSystem.Global
                .Post(this, new EventWindowOpenMessage(showSource == null ? "TEST" : showSource.ToString()));
        }

        private void SubscribeToQuestWindowEvents()
        {
            if (_enableLog) Debug.LogFormat("[{0}] SubscribeToQuestWindowEvents - OK", GetType().Name);

            _questWindowView.OnCloseButtonClickEvent += OnCloseButtonClickHandler;
            _questWindowView.ShowObjectiveInfoEvent += ShowObjectiveInfoHandler;
        }

        private void UnsubscribeFromQuestWindow()
        {
            // Returns early when InitWindow never set a view, so DisposeView before it does
            // nothing.
            if (_questWindowView == null) return;

            _questWindowView.OnCloseButtonClickEvent -= OnCloseButtonClickHandler;
            _questWindowView.ShowObjectiveInfoEvent -= ShowObjectiveInfoHandler;
        }

        private void OnCloseButtonClickHandler()
        {
            if (_enableLog) Debug.LogFormat("[{0}] OnCloseButtonClickHandler - OK", GetType().Name);

            // The close button both hides the window and notifies QuestWindowHideEvent
            // subscribers.
            HideWindow(true);
        }

        private void ShowObjectiveInfoHandler(IQuestObjectiveInformer questObjectiveInformer)
        {
            if (_enableLog) Debug.LogFormat("[{0}] ShowObjectiveInfoHandler - OK, objectiveType: {1}, param: {2}",
                                            GetType().Name,
                                            questObjectiveInformer.ObjectiveType,
                                            questObjectiveInformer.AdditionalParameter);
            RaiseShowObjectiveInfoEvent(questObjectiveInformer);
        }

        private void RaiseShowObjectiveInfoEvent(IQuestObjectiveInformer questObjectiveInformer)
        {
            if (ShowObjectiveInfoEvent != null)
            {
                ShowObjectiveInfoEvent(questObjectiveInformer);
            }
        }

        private void RaiseQuestWindowHideEvent()
        {
            if (QuestWindowHideEvent != null)
            {
                QuestWindowHideEvent();
            }
        }
    }
}
