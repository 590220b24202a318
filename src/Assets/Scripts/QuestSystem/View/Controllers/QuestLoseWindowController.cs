/*
 * Controller for the quest lose window. InitInformer must run before InitWindow, because
 * InitWindow passes the stored informer straight to the window's Init. ShowWindow queues the
 * window on the shared ShowQueueController at most once for each controller instance. The OK/close
 * button hides the window and completes the queue item under the same key.
 */
using Assets.Scripts.QuestSystem.Interfaces;
using Assets.Scripts.QuestSystem.View.Interfaces;
using Assets.Scripts.QuestSystem.View.View;
using BubbleBirds5.Queue;
using CalveVel.Helpers.Singleton;

namespace Assets.Scripts.QuestSystem.View.Controllers
{
    public class QuestLoseWindowController : IQuestLoseWindowController, IViewDisposable
    {
        private IParentalQuestInformer _questInformer;
        private QuestLoseWindow       _questLoseWindow;

        /// <summary>
        /// This flag is set on the first ShowWindow and never reset, so later calls return early
        /// even after the window has been hidden.
        /// </summary>
        private bool _wasShowed;


        private QuestLoseWindowController()
        { }

        public static IQuestLoseWindowController Create()
        {
            return new QuestLoseWindowController();
        }



        public void DisposeView()
        {
            UnsubscribeFromLoseWindowEvents();
        }

        public void InitInformer(IParentalQuestInformer questInformer)
        {
            _questInformer = questInformer;
        }

        public void InitWindow(QuestLoseWindow questLoseWindow)
        {
            _questLoseWindow = questLoseWindow;
            // The window is initialized with the informer before the button subscription is made.
            _questLoseWindow.Init(_questInformer);

            SubscribeToLoseWindowEvents();
        }

        public void ShowWindow()
        {
            if (_wasShowed)
            {
                return;
            }

            _wasShowed = true;
            PermanentSingleton<ShowQueueController>.Instance.RegisterItem(
                "keyQuestLoseWindow", ShowWindowInner, 4);
        }

        public void HideWindow()
        {
            // Completing the queue item under the key used in ShowWindow lets the next queued
            // window show.
            PermanentSingleton<ShowQueueController>.Instance.CompletedItem("keyQuestLoseWindow");
            _questLoseWindow.Hide();
        }



        private void ShowWindowInner(object someObject)
        {
            _questLoseWindow.Show();
        }

        #region  Window Subscription

        private void SubscribeToLoseWindowEvents()
        {
            _questLoseWindow.OnOkCloseButtonClick += OnOkCloseButtonClickHandler;
        }

        private void UnsubscribeFromLoseWindowEvents()
        {
            _questLoseWindow.OnOkCloseButtonClick -= OnOkCloseButtonClickHandler;
        }

        #endregion

        #region  Window Subscription Handler

        /// <summary>
        /// The OK and close button both end in HideWindow, which completes the queue item and hides
        /// the window.
        /// </summary>
        private void OnOkCloseButtonClickHandler()
        {
            HideWindow();
        }

        #endregion
    }
}
