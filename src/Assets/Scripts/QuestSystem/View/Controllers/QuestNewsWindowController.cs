/*
 * Controls a quest news window that is shown at most once per controller. ShowWindow queues the
 * window with a shared ShowQueueController. The window's OK button leads to HideWindow, which
 * closes the queue item, hides the window and raises NewsWindowHideEvent. Callers must call
 * InitInformers before InitWindow, because InitWindow passes the stored informers to the window
 * and subscribes to its OK button. ShowWindow's callback and HideWindow both use the window set
 * there, and DisposeView removes the OK subscription.
 */
using Assets.Scripts.Chests.Interfaces;
using Assets.Scripts.QuestSystem.Interfaces;
using Assets.Scripts.QuestSystem.View.Interfaces;
using Assets.Scripts.QuestSystem.View.View;
using BubbleBirds5.Queue;
using System;
using CalveVel.Helpers.Singleton;

namespace Assets.Scripts.QuestSystem.View.Controllers
{
    public class QuestNewsWindowController : IQuestNewsController, IViewDisposable
    {

        #region Events

        public event Action NewsWindowHideEvent;

        #endregion

        #region Fields

        private QuestNewsWindow _questNewsWindow;

        private IChestInformer _chestInformer;

        private IParentalQuestInformer _questInformer;

        /// <summary>
        /// Set by the first ShowWindow call and never cleared, so every later call returns without
        /// registering again.
        /// </summary>
        private bool _wasShowed = false;

        #endregion

        private QuestNewsWindowController() { }

        public static IQuestNewsController Create()
        {
            return new QuestNewsWindowController();
        }

        #region Public

        public void InitInformers(IChestInformer chestInformer, IParentalQuestInformer questInformer)
        {
            _chestInformer = chestInformer;
            _questInformer = questInformer;
        }

        public void InitWindow(QuestNewsWindow questNewsWindow)
        {
            _questNewsWindow = questNewsWindow;

            _questNewsWindow.Init(_chestInformer, _questInformer);

            Subscribe();
        }

        public void ShowWindow()
        {
            if (_wasShowed)
                return;

            _wasShowed = true;

            // The window is not shown here. ShowWindowInner is handed to the queue under the same
            // key that HideWindow later marks completed.
            PermanentSingleton<ShowQueueController>.Instance.RegisterItem("keyQuestNewsWindow", ShowWindowInner, 4, null);
        }

        public void HideWindow()
        {
            PermanentSingleton<ShowQueueController>.Instance.CompletedItem("keyQuestNewsWindow");

            _questNewsWindow.Hide();
            RaiseNewsWindowHideEvent();
        }

        public void DisposeView()
        {
            Unsubscribe();
        }
        #endregion

        #region Handlers

        private void ShowWindowInner(object someObject)
        {
            _questNewsWindow.Show();
        }
        #region Subscription

        private void Subscribe()
        {
            _questNewsWindow.OnOkButtonClickEvent += OnOkButtonClickHandler;
        }

        private void Unsubscribe()
        {
            // Covers DisposeView being called before InitWindow, when no window was ever
            // subscribed.
            if (_questNewsWindow == null)
                return;

            _questNewsWindow.OnOkButtonClickEvent -= OnOkButtonClickHandler;
        }

        #endregion

        private void OnOkButtonClickHandler()
        {
            HideWindow();
        }
        #endregion

        private void RaiseNewsWindowHideEvent()
        {
            if (NewsWindowHideEvent != null)
            {
                NewsWindowHideEvent();
            }
        }
    }
}
