/*
 * Connects chest logic to ChestRewardWindow: it stores the reward list, hands it to the window,
 * subscribes to the window's events and turns them into two outward events, claim and chest-open.
 * Calls must follow InitRewards, then InitWindow, then ShowWindow, because InitWindow passes the
 * stored list to the window and the handlers use the stored window. Showing and hiding both go
 * through the shared show queue under one key, so the queue learns when the window is done.
 */
using System.Collections.Generic;
using Assets.Scripts.QuestSystem.View.Interfaces;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.Queue;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using CalveVel.View.Popups;

namespace Assets.Scripts.Chests.View {
    public class ChestRewardWindowController : IChestRewardWindowController, IViewDisposable {

        #region Public Events
        
        public event System.Action OnClaimRewardButtonClickEvent;
        public event System.Action OnChestOpenEvent;
        #endregion
        
        #region Private Members

        private ChestRewardWindow _chestRewardWindow;
        private List<BaseReward> _rewardList;
        private bool _enableLog = false;
        #endregion

        #region Constructor

        /// <summary>
        /// Private so instances come only from Create, which returns the interface type.
        /// </summary>
        private ChestRewardWindowController() { }
        
        #endregion
        
        #region Public Methods

        public static IChestRewardWindowController Create() {
            return new ChestRewardWindowController();
        }

        public void InitRewards(List<BaseReward> rewards) {
            _rewardList = rewards;
        }
        
        public void InitWindow(ChestRewardWindow chestRewardWindow) {
            _chestRewardWindow = chestRewardWindow;
            _chestRewardWindow.InitReward(_rewardList);
            SubscribeToChestRewardWindowEvents();
        }

        public void ShowWindow() {
            // Queues the show rather than showing at once; ShowWindowInner runs when the queue
            // calls it, and HideWindow must report the same key as completed.
            ShowQueueController.Instance.RegisterItem("keyChestRewardWindow", ShowWindowInner, 4, null);
        }

        public void DisposeView() {
            UnsubscribeFromChestRewardWindowEvents();
        }


        #endregion
        
        #region Private Methods
        private void ShowWindowInner(object someObject) {
            _chestRewardWindow.Show(new ChestWindowParam());
            PopupAnimatedController.Instance.Hide();
        }
        public void HideWindow() {
            ShowQueueController.Instance.CompletedItem("keyChestRewardWindow");
            _chestRewardWindow.Hide(true);
        }

        private void SubscribeToChestRewardWindowEvents() {
            // Detaching first means a second InitWindow on the same window does not attach every
            // handler twice; removing a handler that is not attached does nothing.
            UnsubscribeFromChestRewardWindowEvents();
            _chestRewardWindow.OnCloseButtonClickEvent += OnCloseButtonClickHandler;
            _chestRewardWindow.OnFullscreenButtonClickEvent += OnFullscreenButtonClickHandler;
            _chestRewardWindow.OnClaimButtonClickEvent += OnClaimButtonClickHandler;
            _chestRewardWindow.OpenChestEvent += RaiseOpenChestEvent;
        }
        
        private void UnsubscribeFromChestRewardWindowEvents() {
            _chestRewardWindow.OnCloseButtonClickEvent -= OnCloseButtonClickHandler;
            _chestRewardWindow.OnFullscreenButtonClickEvent -= OnFullscreenButtonClickHandler;
            _chestRewardWindow.OnClaimButtonClickEvent -= OnClaimButtonClickHandler;
            _chestRewardWindow.OpenChestEvent -= RaiseOpenChestEvent;
        }
        
        private void OnCloseButtonClickHandler() {
            if (_enableLog) {
                Debug.LogFormat("[{0}] OnCloseButtonClickHandler - OK", GetType().Name);
            }
            // A close click is reported through the same claim event; this handler does not hide
            // the window.
            RaiseClaimButtonClickEvent();
        }

        private void OnFullscreenButtonClickHandler(ChestRewardWindow.ChestRewardStage stage) {
            if (_enableLog) {
                Debug.LogFormat("[{0}] OnFullscreenButtonClickHandler - OK, stage :{1}", GetType().Name, stage);
            }
            // Before ShowReward a fullscreen tap moves the window one stage on, e.g. ShowChest to
            // PrepareToOpen, which in turn raises the chest-open event; at ShowReward the tap acts
            // as a claim.
            if (stage != ChestRewardWindow.ChestRewardStage.ShowReward) {
                _chestRewardWindow.ProcessNextStage();
            } else {
                OnClaimButtonClickHandler();
            }
        }

        private void OnClaimButtonClickHandler() {
            if (_enableLog) {
                Debug.LogFormat("[{0}] OnClaimButtonClickHandler - OK", GetType().Name);
            }
            // The window is hidden and its queue item completed before listeners hear of the
            // claim.
            HideWindow();
            RaiseClaimButtonClickEvent();
        }

        #endregion

        #region Event raising

        private void RaiseClaimButtonClickEvent() {
            if (OnClaimRewardButtonClickEvent != null) {
                OnClaimRewardButtonClickEvent();
            }
        }

        private void RaiseOpenChestEvent() {
            if (OnChestOpenEvent != null) {
                OnChestOpenEvent();
            }
        }
        #endregion

    }
}
