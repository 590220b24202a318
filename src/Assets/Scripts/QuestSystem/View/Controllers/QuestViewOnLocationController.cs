/*
 * Connects the quest and chest buttons shown on a location to the quest windows. After Create,
 * InitInformers must run before InitView, because InitView passes those informers to the view's
 * Init and then subscribes to the view's click and animation-end events. A quest click opens the
 * early-news window while the quest is marked locked, and the quest window otherwise. A chest
 * click checks the chest informer's state. The view's animation-end events are raised again as
 * this controller's own events, and DisposeView or DisableButtons removes the subscriptions.
 */
using System;
using Assets.Scripts.Chests.Interfaces;
using Assets.Scripts.Chests.StaticData;
using Assets.Scripts.QuestSystem.Interfaces;
using Assets.Scripts.QuestSystem.View.Interfaces;
using Assets.Scripts.QuestSystem.View.View;
using UnityEngine;

namespace Assets.Scripts.QuestSystem.View.Controllers
{
    public class QuestViewOnLocationController : IQuestViewOnLocationController, IViewDisposable
    {
        public event Action OnChestIconPulseAnimationEndEvent;
        public event Action OnQuestIconPulseAnimationEndEvent;
        public event Action OnChestHideAnimationEndEvent;

        private IParentalQuestInformer _questInformer;

        private IChestInformer _chestInformer;

        private QuestViewOnLocation _questViewOnLocation;
        private readonly IQuestWindowController _questWindowController;
        private readonly IQuestEarlyNewsWindowController _questEarlyNewsWindowController;

        /// <summary>
        /// Set by the first non-forced ShowButtons call or by any forced call; the view's buttons
        /// appear only once it has been set.
        /// </summary>
        private bool _needToShowButtons;
        /// <summary>
        /// Decides which window a quest click opens: ShowQuestButton sets it from its argument and
        /// ShowButtons clears it.
        /// </summary>
        private bool _questLocked;

        private bool _enableLog;


        private QuestViewOnLocationController(
            IQuestWindowController questWindowController,
            IQuestEarlyNewsWindowController questEarlyNewsWindowController
        )
        {
            _questEarlyNewsWindowController = questEarlyNewsWindowController;
            _questWindowController = questWindowController;
        }


        public static IQuestViewOnLocationController Create(
            IQuestWindowController questWindowController,
            IQuestEarlyNewsWindowController questEarlyNewsWindowController)
        {
            return new QuestViewOnLocationController(
                questWindowController,
                questEarlyNewsWindowController);
        }

        public void InitInformers(IParentalQuestInformer questInformer, IChestInformer chestInformer)
        {
            _questInformer = questInformer;
            _chestInformer = chestInformer;
        }

        /// <summary>
        /// Each call adds another set of handlers to the given view, so pair every InitView with a
        /// DisposeView or DisableButtons before calling it again.
        /// </summary>
        public void InitView(QuestViewOnLocation questView)
        {
            _questViewOnLocation = questView;

            _questViewOnLocation.Init(_questInformer, _chestInformer);

            SubscribeToOnLocationQuestButtons();
        }

        public void InitUnlockLevel(int unlockLevel)
        {
            _questViewOnLocation.SetUnlockLevel(unlockLevel);
        }

        /// <summary>
        /// Showing works in two steps: while the flag is clear, a non-forced call only sets it and
        /// returns. For example, ShowButtons() shows nothing, a second ShowButtons() shows the
        /// buttons, and ShowButtons(true) shows them at once. Showing through here also marks the
        /// quest unlocked, so a later quest click opens the quest window.
        /// </summary>
        public void ShowButtons(bool force = false)
        {
            if (!_needToShowButtons && !force)
            {
                _needToShowButtons = true;
                return;
            }

            if (force)
            {
                _needToShowButtons = true;
            }

            _questLocked = false;
            _questViewOnLocation.ShowButtons();
        }

        /// <summary>
        /// The show and animation methods need InitView first, because they use the view without a
        /// null check.
        /// </summary>
        public void ShowChestButton()
        {
            _questViewOnLocation.ShowChestButton();
        }

        /// <summary>
        /// The hide methods do nothing when no view has been set.
        /// </summary>
        public void HideChestBitton()
        {
            if (_questViewOnLocation != null)
            {
                _questViewOnLocation.HideChestButton();
            }
        }

        public void ShowQuestButton(bool locked)
        {
            _questLocked = locked;
            _questViewOnLocation.ShowQuestButton(locked);
        }

        public void HideQuestButton()
        {
            if (_questViewOnLocation != null)
            {
                _questViewOnLocation.HideQuestButton();
            }
        }

        /// <summary>
        /// Besides hiding the buttons, this drops the view subscriptions, so clicks and
        /// animation-end events stop reaching this controller until InitView subscribes again.
        /// </summary>
        public void DisableButtons()
        {
            if (_questViewOnLocation != null)
            {
                _questViewOnLocation.HideButtons();
            }

            UnsubscribeFromOnLocationQuestButtons();
        }

        public void StartChestIconPulseAnimation()
        {
            _questViewOnLocation.StartChestIconPulseAnimation();
        }

        public void StartQuestIconPulseAnimation()
        {
            _questViewOnLocation.StartQuestIconPulseAnimation();
        }

        public void StartChestHideAnimation()
        {
            _questViewOnLocation.StartChestHideAnimation();
        }

        public void DisposeView()
        {
            UnsubscribeFromOnLocationQuestButtons();
        }

        private void SubscribeToOnLocationQuestButtons()
        {
            _questViewOnLocation.OnQuestButtonClickEvent += OnQuestButtonClickHandler;
            _questViewOnLocation.OnChestButtonClickEvent += OnChestButtonClickHandler;

            // The handlers below pass each animation-end event on to this controller's event of
            // the same name.
            _questViewOnLocation.OnChestIconPulseAnimationEndEvent += OnChestIconPulseAnimationEndHandler;
            _questViewOnLocation.OnQuestIconPulseAnimationEndEvent += OnQuestIconPulseAnimationEndHandler;
            _questViewOnLocation.OnChestHideAnimationEndEvent += OnChestHideAnimationEndHandler;
        }

        private void UnsubscribeFromOnLocationQuestButtons()
        {
            // Returns early when no view was set, so DisposeView before InitView does nothing.
            if (_questViewOnLocation == null) return;

            _questViewOnLocation.OnQuestButtonClickEvent -= OnQuestButtonClickHandler;
            _questViewOnLocation.OnChestButtonClickEvent -= OnChestButtonClickHandler;

            _questViewOnLocation.OnChestIconPulseAnimationEndEvent -= OnChestIconPulseAnimationEndHandler;
            _questViewOnLocation.OnQuestIconPulseAnimationEndEvent -= OnQuestIconPulseAnimationEndHandler;
            _questViewOnLocation.OnChestHideAnimationEndEvent -= OnChestHideAnimationEndHandler;
        }

        private void OnQuestIconPulseAnimationEndHandler()
        {
            if (_enableLog) Debug.LogFormat("[{0}] OnQuestIconPulseAnimationEndHandler - OK", GetType().Name);

            // The null check skips the call when nothing is subscribed, since invoking a null
            // delegate would throw a NullReferenceException.
            if (OnQuestIconPulseAnimationEndEvent != null)
            {
                OnQuestIconPulseAnimationEndEvent();
            }
        }

        private void OnChestIconPulseAnimationEndHandler()
        {
            if (_enableLog) Debug.LogFormat("[{0}] OnChestIconPulseAnimationEndHandler - OK", GetType().Name);

            if (OnChestIconPulseAnimationEndEvent != null)
            {
                OnChestIconPulseAnimationEndEvent();
            }
        }

        private void OnChestHideAnimationEndHandler()
        {
            if (_enableLog) Debug.LogFormat("[{0}] OnChestHideAnimationEndHandler - OK", GetType().Name);

            if (OnChestHideAnimationEndEvent != null)
            {
                OnChestHideAnimationEndEvent();
            }
        }

        /// <summary>
        /// A chest click only shows the help message while the chest is Closed; in every other state
        /// it is ignored. Needs InitInformers to have supplied a chest informer.
        /// </summary>
        private void OnChestButtonClickHandler()
        {
            if (_enableLog) Debug.LogFormat("[{0}] OnChestButtonClickHandler - OK", GetType().Name);

            if (_chestInformer.State.Value == ChestState.Closed)
            {
                _questViewOnLocation.ShowHelpMessage();
            }
        }

        private void OnQuestButtonClickHandler()
        {
            if (_enableLog) Debug.LogFormat("[{0}] OnQuestButtonClickHandler - OK", GetType().Name);

            // A quest locked through ShowQuestButton(true) opens the early-news window. Otherwise
            // the quest window is forced past its first-call check, with "QuestButton" as the
            // source reported in its window-open message.
            if (_questLocked)
            {
                _questEarlyNewsWindowController.ShowWindow();
            }
            else
            {
                _questWindowController.ShowWindow(true, "QuestButton");
            }
        }
    }
}
