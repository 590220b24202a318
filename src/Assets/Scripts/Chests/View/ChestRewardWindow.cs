/*
 * Defines the chest reward window and its step-by-step stages. A stage counter starting at 0
 * advances by one per ProcessNextStage call, including one on every show, through ShowChest,
 * PrepareToOpen and ShowReward. Each new stage is written to an Animator integer parameter, and
 * reaching PrepareToOpen raises OpenChestEvent. Button clicks are wired in Awake and re-raised as
 * C# events, the fullscreen one carrying the current stage, so an outside listener decides what a
 * click does. InitReward hides the reward views and then fills them from a reward list.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.View.Window;
using BubbleBirds5.Controller.Shop;
using UnityEngine;

namespace Assets.Scripts.Chests.View {
    /// <summary>
    /// Adds nothing to DefaultWindowParam; it only gives the window its own parameter type.
    /// </summary>
    public class ChestWindowParam : DefaultWindowParam {
        public ChestWindowParam() {
        }
    }
    
    public class ChestRewardWindow : BaseWindow<ChestWindowParam> {
        /// <summary>
        /// Values match the integer stage counter and the Animator parameter, so 0, the value
        /// before the first show, has no named member.
        /// </summary>
        public enum ChestRewardStage {
            ShowChest = 1,
            PrepareToOpen = 2,
            ShowReward = 3,
        }

        #region Public Events

        public event Action<ChestRewardStage> OnFullscreenButtonClickEvent;
        public event Action OnClaimButtonClickEvent;
        public event Action OnCloseButtonClickEvent;
        public event Action OpenChestEvent;

        #endregion

        #region SerializeFields

        [SerializeField] 
        private UIButton _fullscreenButton;
        
        [SerializeField] 
        private UIButton _claimRewardButton;
        
        [SerializeField] 
        private UIButton _closeButton;
        
        [SerializeField] 
        private GameObject[] _rewardStageParent;

        /// <summary>
        /// Pool of reward views filled in list order; view i shows reward i.
        /// </summary>
        [SerializeField] 
        private List<BaseRewardView> _rewardItemsList;
        
        [SerializeField] 
        private Animator _chestAnimator;

        [SerializeField] 
        private ChestAnimationView _chestAnimation;
        
        #endregion
        
        #region Private Members

        /// <summary>
        /// Name of the Animator integer parameter that receives the stage number in InitStage.
        /// </summary>
        private const string STAGE_ANIMATION_KEY = "StageNumber";
        private const int REWARD_STAGE_COUNT = 3;
        /// <summary>
        /// Current stage, 0 until the first ProcessNextStage; written only through the
        /// _currentStage property so that each write can be logged.
        /// </summary>
        private int _currentStageInner;
        private bool _enableLog = false;

        #endregion

        #region Private Properties

        private int _currentStage {
            get {return _currentStageInner;}
            set {
                if (_enableLog) {
                    Debug.LogFormat("[{0}] _currentStage setter - OK, value = {1}", GetType().Name, value);
                }
                _currentStageInner = value;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Hides every view first so that views left over from an earlier, longer reward list do
        /// not stay visible.
        /// </summary>
        public void InitReward(List<BaseReward> baseRewardList) {
            if (_enableLog) {
                Debug.LogFormat("[{0}] InitReward - OK", GetType().Name);
            }
            HideAllRewardsItem();
            InitRewards(baseRewardList);
        }

        [ContextMenu("Process Next Stage")]
        public void ProcessNextStage() {
            // From stage 2 this gives 3, which is allowed; from stage 3 it gives 4, which is
            // logged as an error and leaves the stage unchanged.
            var nextStage = _currentStage + 1;
            if (_enableLog) {
                Debug.LogFormat("[{0}] ProcessNextStage - OK, nextStage: {1}", GetType().Name, nextStage);
            }
            if (nextStage > REWARD_STAGE_COUNT) {
                Debug.LogErrorFormat("[{0}] ProcessNextStage, trying to show stage that does not exist", GetType().Name);
                return;
            }
            InitStage(nextStage);
        }
        
        [ContextMenu("Reset Stage Counter")]
        public void ResetStageCounter() {
            // Only way back to stage 0; without it, showing the window again continues from the
            // stored stage, and a window already at ShowReward would log an error on show.
            _currentStage = 0;
        }

        #endregion
        
        #region BaseWindow

        protected override void OnPreShowWindow (ChestWindowParam data) {
            base.OnPreShowWindow (data);
            // Each show advances one stage, so a show after a reset enters ShowChest (1).
            ProcessNextStage();
        }

        #endregion

        #region Private Methods

        private void ShowFullscreenButton() {
            if (_enableLog) {
                Debug.LogFormat("[{0}] ShowFullscreenButton - OK", GetType().Name);
            }
        }
        
        private void HideFullscreenButton() {
            if (_enableLog) {
                Debug.LogFormat("[{0}] HideFullscreenButton - OK", GetType().Name);
            }
        }
        
        private void StartIdleForButton() {
            if (_enableLog) {
                Debug.LogFormat("[{0}] StartIdleForButton - OK", GetType().Name);
            }
        }

        private void StartChestAnim(string name) {
            _chestAnimation.StopPlayIdleAnimation();
            _chestAnimation.StartAnimation(name);
            if (_enableLog) {
                Debug.LogFormat("[{0}] StartChestAnim - OK, animName : {1}", GetType().Name, name);
            }
        }

        private void StartChestIdleAnim() {
            _chestAnimation.StartIdleAnimation();
            if (_enableLog) {
                Debug.LogFormat("[{0}] StartChestIdleAnim - OK", GetType().Name);
            }
        }
        
        private void StartOpenChestIdle() {
            _chestAnimation.StartChesOpenIdle();
            if (_enableLog) {
                Debug.LogFormat("[{0}] StartOpenChestIdle - OK", GetType().Name);
            }
        }
        private void Awake() {
            // Clearing each onClick list before adding the delegate leaves exactly one handler per
            // button, even if the list already held entries.
            WindowType = WindowType.ChestRewardWindow;
            _fullscreenButton.onClick.Clear();
            _fullscreenButton.onClick.Add(new EventDelegate(RaiseFullscreenButtonClickEvent));
            _closeButton.onClick.Clear();
            _closeButton.onClick.Add(new EventDelegate(RaiseCloseButtonClickEvent));
            _claimRewardButton.onClick.Clear();
            _claimRewardButton.onClick.Add(new EventDelegate(RaiseClaimButtonClickEvent));
        }

        /// <summary>
        /// Removes the click delegates so the buttons no longer call into this destroyed window.
        /// </summary>
        private void OnDestroy() {
            _fullscreenButton.onClick.Clear();
            _closeButton.onClick.Clear();
            _claimRewardButton.onClick.Clear();
        }
        
        private void InitStage(int stage) {
            _currentStage = stage;
            // The Animator reads this integer, e.g. 2 for PrepareToOpen, so the stage visuals
            // follow the counter.
            _chestAnimator.SetInteger(STAGE_ANIMATION_KEY, stage);
            var chestRewardState = (ChestRewardStage)stage;
            // Only PrepareToOpen notifies listeners; ShowChest and ShowReward change the animation
            // state alone.
            if (chestRewardState == ChestRewardStage.PrepareToOpen) {
                RaiseOpenChestEvent();
            }
        }
        
        private void SetStageParentVisability(int stage, bool visability) {
            _rewardStageParent[stage].SetActive(visability);
        }
        
        private void ShowStageParent(int stage) {
            SetStageParentVisability(stage, true);
        }
        
        private void HideStageParent(int stage) {
            SetStageParentVisability(stage, false);
        }
        
        private void RaiseFullscreenButtonClickEvent() {
            if (OnFullscreenButtonClickEvent != null) {
                // Sends the stage the window is in at click time, letting the listener choose
                // between advancing and claiming.
                OnFullscreenButtonClickEvent((ChestRewardStage)_currentStage);
            }
        }
        
        private void RaiseClaimButtonClickEvent() {
            if (OnClaimButtonClickEvent != null) {
                OnClaimButtonClickEvent();
            }
        }
        
        private void RaiseCloseButtonClickEvent() {
            if (OnCloseButtonClickEvent != null) {
                OnCloseButtonClickEvent();
            }
        }
        
        private void InitRewards(List<BaseReward> rewards) {
            if (rewards == null) {
                Debug.LogErrorFormat("[{0}] InitRewards - rewards is null", GetType().Name);
                return;
            }
            // Loops over rewards, not views, so views past the reward count stay hidden from
            // HideAllRewardsItem; the views list needs at least as many entries as there are
            // rewards.
            for (var i = 0; i < rewards.Count; i++) {
                _rewardItemsList[i].SetReward(rewards[i], null);
                ShowRewardViewItem(_rewardItemsList[i]);
            }
        }

        private void HideAllRewardsItem() {
            foreach (var rewardView in _rewardItemsList) {
                HideRewardViewItem(rewardView);
            }
        }

        private void SetRewardVisability(BaseRewardView baseRewardView, bool visible) {
            baseRewardView.gameObject.SetActive(visible);
        }

        private void ShowRewardViewItem(BaseRewardView baseRewardView) {
            SetRewardVisability(baseRewardView, true);
        }
        
        private void HideRewardViewItem(BaseRewardView baseRewardView) {
            SetRewardVisability(baseRewardView, false);
        }

        private void SetFullscreenButtonVisability(bool visible) {
            _fullscreenButton.gameObject.SetActive(visible);
        }
        
        private void ShowFullscreenButtonInner() {
            SetFullscreenButtonVisability(true);
        }
        
        private void HideFulscreenButtonInner() {
            SetFullscreenButtonVisability(false);
        }

        private void RaiseOpenChestEvent() {
            if (OpenChestEvent != null) {
                OpenChestEvent();
            }
        }
        #endregion
        
    }
}
