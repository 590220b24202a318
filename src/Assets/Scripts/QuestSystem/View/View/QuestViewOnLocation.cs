/*
 * Drives the quest and chest widgets on the location screen. These are a quest button with a
 * countdown label and optional lock icon, a chest button with a current/target progress label, and
 * a stars info panel that the public chest show and hide calls toggle opposite to the chest
 * button. A help bubble hides itself after a delay. Awake wires the buttons and starts the widgets
 * hidden; Init then supplies the quest and chest informers and subscribes to chest progress. Pulse
 * and hide animations are registered with the shared ShowQueueController under one key, report
 * completion back to it, and then raise the matching end event.
 */
using Assets.Scripts.Chests.Interfaces;
using Assets.Scripts.QuestSystem.Interfaces;
using BubbleBirds5.Queue;
using DG.Tweening;
using System;
using UniRx;
using UnityEngine;
using CalveVel.Helpers.Singleton;

namespace Assets.Scripts.QuestSystem.View.View
{
    public class QuestViewOnLocation : MonoBehaviour
    {
        /// <summary>
        /// Chest progress text, current before target: 3 of 10 renders as 3/10.
        /// </summary>
        private const string PROGRESS_FORMAT = "{0}/{1}";

        private const float PULSE_ANIMATION_DURATION = 0.5f;
        private const float HIDE_ANIMATION_DURATION = 0.3f;

        private const int PULSE_ANIMATION_TIMES = 4;

        private const string UNLOCK_TEXT_FORMAT = "{0} {1}";
        private const string UNLOCK_TEXT_KEY = "Quests/Quest_icon_level";

        [UnityEngine.SerializeField]
        private UIButton _questButton;

        [UnityEngine.SerializeField]
        private UIButton _chestButton;

        [UnityEngine.SerializeField]
        private GameObject _starsInfoPanel;

        [UnityEngine.SerializeField]
        private UILabel _questTimerLabel;

        [UnityEngine.SerializeField]
        private UILabel _chestProggressLabel;

        [UnityEngine.SerializeField]
        private UILabel _helpMessage;

        [UnityEngine.SerializeField]
        private GameObject _helpBubbleGameObject;

        [UnityEngine.SerializeField]
        private GameObject _questSprite;

        [UnityEngine.SerializeField]
        private GameObject _chestSprite;

        [UnityEngine.SerializeField]
        private GameObject _lockedIcon;

        [UnityEngine.SerializeField]
        private UILabel _unlockLeveLabel;

        private IParentalQuestInformer _questInformer;
        private IChestInformer _chestInformer;

        /// <summary>
        /// Gates the diagnostic Debug.LogFormat calls in this class.
        /// </summary>
        private bool _enableLog;
        /// <summary>
        /// Set by ShowButtons and cleared by HideButtons, so repeated ShowButtons calls do nothing
        /// until the buttons are hidden again.
        /// </summary>
        private bool _isButtonShow;
        /// <summary>
        /// True from the moment the bubble timer starts until the timer hides the bubble; blocks
        /// overlapping bubble timers.
        /// </summary>
        private bool _isShowHelpBubble;

        private IDisposable _conditionInformerSubscription;
        /// <summary>
        /// Which object the last queued animation targeted; OnPulseAnimationEnd compares against it
        /// to pick the end event.
        /// </summary>
        private GameObject _currentAnimationObject;

        private Tweener _tweener;

        /// <summary>
        /// Holds the one-second countdown subscriptions; disposed in OnDestroy.
        /// </summary>
        private readonly CompositeDisposable _questTimerDisposable = new CompositeDisposable();
        private readonly CompositeDisposable _helpBubbleDisposable = new CompositeDisposable();

        private readonly Vector3 _pulseScaleDefault = Vector3.one;

        public event Action OnQuestButtonClickEvent;
        public event Action OnQuestIconPulseAnimationEndEvent;
        public event Action OnChestIconPulseAnimationEndEvent;
        public event Action OnChestHideAnimationEndEvent;

        /// <summary>
        /// A public delegate field rather than an event, so outside code can also assign or invoke
        /// it directly.
        /// </summary>
        public Action OnChestButtonClickEvent;

        /// <summary>
        /// Must follow Awake. It only hides the chest button and, when a chest informer is given,
        /// binds chest progress to its label.
        /// </summary>
        public void Init(IParentalQuestInformer questInformer, IChestInformer chestInformer)
        {
            _questInformer = questInformer;
            _chestInformer = chestInformer;

            // Starts with the chest button hidden; the stars panel is left as it is.
            SetChestButtonVisability(false);

            SubscribeToChestProgress();
        }

        public void SetUnlockLevel(int level)
        {
            SetUnlockLevelInner(level);
        }

        public void ShowButtons()
        {
            if (_enableLog)
            {
                Debug.LogFormat("[{0}] ShowButtons - OK", GetType().Name);
            }

            // Shows the chest button with fresh progress and the quest button unlocked, then hides
            // the stars panel.
            if (!_isButtonShow)
            {
                ShowChestButtonInner();
                ShowQuestButtonInner(false);

                HideStarsInfoPanel();

                _isButtonShow = true;
            }
        }

        public void HideButtons()
        {
            if (_enableLog)
            {
                Debug.LogFormat("[{0}] HideButtons - OK", GetType().Name);
            }

            // Unlike ShowButtons, this runs every time, with no check of _isButtonShow.
            HideChestButtonInner();
            HideQuestButtonInner();

            ShowStarsInfoPanel();

            _isButtonShow = false;
        }

        public void ShowChestButton()
        {
            ShowChestButtonInner();
            HideStarsInfoPanel();
        }

        public void ShowQuestButton(bool locked)
        {
            ShowQuestButtonInner(locked);
        }

        public void ShowHelpMessage()
        {
            ShowHelpBubble();
        }

        public void HideChestButton()
        {
            HideChestButtonInner();
            ShowStarsInfoPanel();
        }

        public void HideQuestButton()
        {
            HideQuestButtonInner();
        }

        [ContextMenu("Start Chest Icon Pulse Animation")]
        public void StartChestIconPulseAnimation()
        {
            // The callback runs when the queue controller invokes it. All three animation
            // registrations share this key, and OnPulseAnimationEnd completes it.
            PermanentSingleton<ShowQueueController>.Instance.RegisterItem("KeyQuestPulseAnimation", (o) =>
            {
                StartPulseAnimation(_chestSprite);
            }, PULSE_ANIMATION_TIMES);
        }

        [ContextMenu("Start Quest Icon Pulse Animation")]
        public void StartQuestIconPulseAnimation()
        {
            PermanentSingleton<ShowQueueController>.Instance.RegisterItem("KeyQuestPulseAnimation", (o) =>
            {
                StartPulseAnimation(_questSprite);
            }, PULSE_ANIMATION_TIMES);
        }

        [ContextMenu("StartChestHideAnimation")]
        public void StartChestHideAnimation()
        {
            // Also queued under the shared key; the hide tween starts only when the controller
            // invokes the callback.
            PermanentSingleton<ShowQueueController>.Instance.RegisterItem("KeyQuestPulseAnimation", (o) =>
            {
                StartChestHideAnimationInner();
            }, PULSE_ANIMATION_TIMES);
        }

        private void Awake()
        {
            // Runs before any Init, so hiding touches only objects and never reads the informers.
            HideButtons();
            HideHelpBuble();

            // Clearing first leaves exactly one handler per button.
            _chestButton.onClick.Clear();
            _questButton.onClick.Clear();

            _chestButton.onClick.Add(new EventDelegate(RaiseChestButtonClickEvent));
            _questButton.onClick.Add(new EventDelegate(RaiseQuestButtonClickEvent));
        }

        private void OnDestroy()
        {
            if (_conditionInformerSubscription != null)
            {
                _conditionInformerSubscription.Dispose();
            }

            // Disposing stops any running countdown and bubble timers so their callbacks cannot
            // touch this destroyed view.
            if (_questTimerDisposable != null)
            {
                _questTimerDisposable.Dispose();
            }

            if (_helpBubbleDisposable != null)
            {
                _helpBubbleDisposable.Dispose();
            }

            _chestButton.onClick.Clear();
            _questButton.onClick.Clear();
        }

        private void SetQuestButtonVisability(bool visible)
        {
            _questButton.gameObject.SetActive(visible);
        }

        private void ShowQuestButtonInner(bool locked)
        {
            SetQuestButtonVisability(true);

            if (locked)
            {
                ShowLockedIcon();
            }
            else
            {
                HideLockedIcon();
            }

            // Without a quest informer the button shows, but the countdown label keeps its old
            // text.
            if (_questInformer == null)
            {
                return;
            }

            // InitQuestTimer first ticks after one second, so UpdateTimer fills the label right
            // away for that first second.
            InitQuestTimer();
            UpdateTimer();
        }

        private void HideQuestButtonInner()
        {
            SetQuestButtonVisability(false);
        }

        private void SetChestButtonVisability(bool visible)
        {
            _chestButton.gameObject.SetActive(visible);
        }

        private void ShowChestButtonInner()
        {
            // Progress text is refreshed before the button becomes visible so it never appears
            // with stale numbers.
            UpdateChestProgress();        
            
            SetChestButtonVisability(true);
        }

        private void HideChestButtonInner()
        {
            SetChestButtonVisability(false);
        }

        private void SetStarsInfoPanelVisability(bool visible)
        {
            _starsInfoPanel.SetActive(visible);
        }

        private void ShowStarsInfoPanel()
        {
            SetStarsInfoPanelVisability(true);
        }

        private void HideStarsInfoPanel()
        {
            SetStarsInfoPanelVisability(false);
        }

        private void InitQuestTimer()
        {
            Observable.Timer(TimeSpan.FromSeconds(1d), TimeSpan.FromSeconds(1d))
                                                        .Subscribe(x => 
                                                        {
                                                            UpdateTimer();
                                                        })
                                                        .AddTo(_questTimerDisposable);
        }

        private void SetHelpBubbleVisability(bool visible)
        {
            _helpBubbleGameObject.SetActive(visible);
        }

        private void ShowHelpBubble()
        {
            // While a bubble is already up, a second request neither restarts its timer nor
            // extends it.
            if (_isShowHelpBubble)
            {
                return;
            }

            InitBubbleTimer();

            SetHelpBubbleVisability(true);
        }

        private void HideHelpBuble()
        {
            // Resetting the flag lets the next ShowHelpMessage show the bubble again and start a
            // new timer.
            SetHelpBubbleVisability(false);

            _isShowHelpBubble = false;
        }

        private void InitBubbleTimer()
        {
            // DURATION_BUBBLE_HELP is 3, so the bubble hides three seconds after it was first
            // shown.
            Observable.Timer(TimeSpan.FromSeconds(QuestViewConsts.DURATION_BUBBLE_HELP))
                                                        .Subscribe(x => 
                                                        {
                                                            HideHelpBuble();
                                                        })
                                                        .AddTo(_helpBubbleDisposable);

            _isShowHelpBubble = true;
        }

        private void UpdateTimer()
        {
            // Assumes _questInformer is set; the only callers are the timer and
            // ShowQuestButtonInner after its null check.
            var time = _questInformer.TimeLeft;

            // Days fold into the hour count: 2 days 5 h 7 min 9 s renders as 53:07:09.
            var hours = time.Days * 24 + time.Hours;
            var timeContent = string.Format("{0:00}:{1:00}:{2:00}", hours, time.Minutes, time.Seconds);

            _questTimerLabel.text = timeContent;
        }

        private void ClearHelpDisposable()
        {
            _helpBubbleDisposable.Dispose();
            _helpBubbleDisposable.Clear();
        }

        private void ClearQuestTimerDisposable()
        {
            _questTimerDisposable.Dispose();
            _questTimerDisposable.Clear();
        }

        private void RaiseChestButtonClickEvent()
        {
            if (OnChestButtonClickEvent != null)
            {
                OnChestButtonClickEvent();
            }
        }

        private void RaiseQuestButtonClickEvent()
        {
            if (OnQuestButtonClickEvent != null)
            {
                OnQuestButtonClickEvent();
            }
        }

        private void UpdateChestProgress()
        {
            // Missing informers leave the label unchanged, which also covers calls before Init.
            if (_chestInformer == null || _chestInformer.ConditionInformer == null)
            {
                return;
            }

            var target = _chestInformer.ConditionInformer.Target;
            var current = _chestInformer.ConditionInformer.CurrentProgress.Value;

            var messageContent = string.Format(PROGRESS_FORMAT, current, target);

            _chestProggressLabel.text = messageContent;

            if (_enableLog)
            {
                Debug.LogFormat("[{0}] UpdateChestProggress: current: {1}, target: {2}", GetType().Name, current, target);
            }
        }

        private void SubscribeToChestProgress()
        {
            if (_chestInformer == null)
            {
                return;
            }

            // The handler ignores the pushed value and rereads both numbers through
            // UpdateChestProgress.
            _conditionInformerSubscription = _chestInformer.ConditionInformer.CurrentProgress.Subscribe(OnChestProgressUpdateHandler);
        }

        private void OnChestProgressUpdateHandler(int value)
        {
            UpdateChestProgress();
        }

        private void SetPanelVisability(bool visible)
        {
            gameObject.SetActive(visible);
        }

        private void ShowPanel()
        {
            SetPanelVisability(true);
        }

        private void HidePanel()
        {
            SetPanelVisability(false);
        }

        private void StartPulseAnimation(GameObject animationObject)
        {
            // No tween runs here. The target is recorded and the end handling fires at once,
            // completing the queue item and raising the matching end event.
            _currentAnimationObject = animationObject;

            OnPulseAnimationEnd();
        }

        private void StartChestHideAnimationInner()
        {
            _currentAnimationObject = _chestButton.gameObject;

            // Resetting to scale one gives the tween the full range to shrink over
            // HIDE_ANIMATION_DURATION, 0.3 seconds, with an OutSine ease.
            _chestButton.transform.localScale = Vector3.one;

            _tweener = _currentAnimationObject.transform
                                .DOScale(Vector3.zero, HIDE_ANIMATION_DURATION)
                                .SetEase(Ease.OutSine)
                                .OnComplete(OnPulseAnimationEnd);
        }

        private void OnPulseAnimationEnd()
        {
            // The queue item is reported done before the end event, so listeners run after the
            // queue is told the item finished.
            PermanentSingleton <ShowQueueController>.Instance.CompletedItem("KeyQuestPulseAnimation");

            // Dispatch is by object identity; a target matching none of the three raises nothing.
            if (_currentAnimationObject == _questSprite)
            {
                RaiseOnQuestIconPulseAnimationEndEvent();
            }
            else if (_currentAnimationObject == _chestSprite)
            {
                RaiseOnChestIconPulseAnimationEndEvent();
            }
            else if (_currentAnimationObject == _chestButton.gameObject)
            {
                // The hide animation leaves the button at scale zero and then deactivates it; the
                // scale is restored once the button is hidden.
                HideChestButton();
                _chestButton.transform.localScale = Vector3.one;
                RaiseOnChestHideAnimationEndEvent();
            }
        }

        private void RaiseOnQuestIconPulseAnimationEndEvent()
        {
            if (OnQuestIconPulseAnimationEndEvent != null)
            {
                OnQuestIconPulseAnimationEndEvent();
            }
        }

        private void RaiseOnChestIconPulseAnimationEndEvent()
        {
            if (OnChestIconPulseAnimationEndEvent != null)
            {
                OnChestIconPulseAnimationEndEvent();
            }
        }

        private void RaiseOnChestHideAnimationEndEvent()
        {
            if(OnChestHideAnimationEndEvent != null)
            {
                OnChestHideAnimationEndEvent();
            }
        }

        private void SetLockedIconVisability(bool visible)
        {
            _lockedIcon.SetActive(visible);
        }

        private void ShowLockedIcon()
        {
            SetLockedIconVisability(true);
        }

        private void HideLockedIcon()
        {
            SetLockedIconVisability( false);
        }

        private void SetUnlockLevelInner(int level)
        {
            var localLocalizedUnlock = I2.Loc.ScriptLocalization.Get(UNLOCK_TEXT_KEY);
            // Localized prefix, a space, then the number: level 12 gives the key's translation
            // followed by " 12".
            var hexLevel = string.Format(UNLOCK_TEXT_FORMAT, localLocalizedUnlock, level);

            _unlockLeveLabel.text = hexLevel;
        }
    }
}
