/*
 * Popup announcing a quest. Init stores the quest and chest informers, starts a once-per-second
 * timer that rewrites the countdown label, and sets the localized description and quest sprite
 * from the quest informer. The OK button, the close button and the back button all raise
 * OnOkButtonClickEvent. Button handlers are added in OnEnable and cleared in OnDisable, and
 * OnDisable also stops the timer that Init started.
 */
using Assets.Scripts.Chests.Interfaces;
using Assets.Scripts.QuestSystem.Interfaces;
using I2.Loc;
using System;
using UniRx;
using CalveVel.View.Popups;

namespace Assets.Scripts.QuestSystem.View.View
{
    public class QuestNewsWindow : PopupAnimated
    {
        private const string CHEST_SPRITE_NAME = "chest_news_illustration";

        [UnityEngine.SerializeField]
        private UISprite _commonQuestSprite;

        [UnityEngine.SerializeField]
        private UILabel _commonQuestDescription;

        [UnityEngine.SerializeField]
        private UILabel _questTimerLabel;

        [UnityEngine.SerializeField]
        private UIButton _okButton;

        [UnityEngine.SerializeField]
        private UIButton _closeButton;

        private IChestInformer _currentChestInformer;
        private IParentalQuestInformer _questInformer;

        private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();

        public event Action OnOkButtonClickEvent;

        public void Init(IChestInformer chestInformer, IParentalQuestInformer questInformer)
        {
            _currentChestInformer = chestInformer;
            _questInformer = questInformer;

            InitQuestTimer();
            InitDescription();
            InitCommonQuestIcon();
            InitChestSprite();
        }

        public override void BeforeShow()
        {
            NGUITools.SetActive(gameObject, true);
            // Refreshes the countdown at once so the label is not a second stale before the first
            // tick.
            UpdateTimer();

            base.BeforeShow();
        }

        private void InitChestSprite()
        {
        }

        private void RaiseOnOkButtonClickEvent()
        {
            if (OnOkButtonClickEvent != null)
            {
                OnOkButtonClickEvent();
            }
        }

        private void InitDescription()
        {
            // Description holds a localization key; the label gets its translation.
            var line = ScriptLocalization.Get(_questInformer.Description);

            _commonQuestDescription.text = line;
        }

        private void InitCommonQuestIcon()
        {
            _commonQuestSprite.spriteName = _questInformer.SpriteName;
        }

        private void OnOkCloseButtonClick()
        {
            RaiseOnOkButtonClickEvent();
        }

        private void InitQuestTimer()
        {
            // Ticks every second after a one-second delay; the subscription lives until OnDisable
            // clears the composite or the window is destroyed.
            Observable.Timer(TimeSpan.FromSeconds(1d), TimeSpan.FromSeconds(1d))
                                                        .Subscribe(x => 
                                                        {
                                                            UpdateTimer();
                                                        })
                                                        .AddTo(_compositeDisposable);
        }

        private void OnEnable()
        {
            // OnDisable clears these lists, so each enable leaves one handler per button instead
            // of stacking duplicates.
            _closeButton.onClick.Add(new EventDelegate(OnOkCloseButtonClick));
            _okButton.onClick.Add(new EventDelegate(OnOkCloseButtonClick));
        }

        private void OnDisable()
        {
            // Clearing stops the timer but keeps the composite usable, so a later Init starts a new
            // one.
            _compositeDisposable.Clear();

            _closeButton.onClick.Clear();
            _okButton.onClick.Clear();
        }

        private void OnDestroy()
        {
            // A timer from an Init made while the window was hidden is stopped with the window.
            _compositeDisposable.Dispose();
        }

        private void UpdateTimer()
        {
            var time = _questInformer.TimeLeft;

            // Days fold into the hour count so a long quest shows more than 24 hours: 1 day 2 h 3
            // min 4 s renders as 26:03:04.
            var hours = time.Days * 24 + time.Hours;
            var timeContent = string.Format("{0:00}:{1:00}:{2:00}", hours, time.Minutes, time.Seconds);

            _questTimerLabel.text = timeContent;
        }

        public override void OnBackButtonClicked()
        {
            // Back acts like OK for listeners before the base popup handles the back press.
            RaiseOnOkButtonClickEvent();
            base.OnBackButtonClicked();
        }
    }
}
