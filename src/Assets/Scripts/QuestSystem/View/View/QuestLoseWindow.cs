/*
 * Popup shown when a quest is lost. Init takes a quest informer and fills the label with localized
 * lose descriptions and the sprite with the informer's lose sprite name. Start wires the OK and
 * close buttons to the same OnOkCloseButtonClick event, so listeners cannot tell which one was
 * pressed. BeforeShow activates the object before the base popup show logic runs.
 */
using Assets.Scripts.QuestSystem.Interfaces;
using I2.Loc;
using System;
using System.Text;
using CalveVel.View.Popups;

namespace Assets.Scripts.QuestSystem.View.View
{
    public class QuestLoseWindow : PopupAnimated
    {
        private const int MIN_LINE_COUNT = 1;

        [UnityEngine.SerializeField]
        private UISprite _questLoseSprite;

        [UnityEngine.SerializeField]
        private UILabel _questLoseLabel;

        [UnityEngine.SerializeField]
        private UIButton _okButton;

        [UnityEngine.SerializeField]
        private UIButton _closeButton;

        private IParentalQuestInformer _questInformer;

        public event Action OnOkCloseButtonClick;

        private void Start()
        {
            _closeButton.onClick.Add(new EventDelegate(RaiseOnOkCloseButtonClickEvent));
            _okButton.onClick.Add(new EventDelegate(RaiseOnOkCloseButtonClickEvent));
        }

        public void Init(IParentalQuestInformer questInformer)
        {
            _questInformer = questInformer;

            InitLoseDescription();
            InitSprite();
        }

        public override void BeforeShow()
        {
            NGUITools.SetActive(gameObject, true);

            base.BeforeShow();
        }

        private void InitLoseDescription()
        {
            var description = PrepareLoseDescription();

            _questLoseLabel.text = description;
        }

        private string PrepareLoseDescription()
        {
            var stringBuilder = new StringBuilder();
            var pushedLinesCount = 0;

            foreach (var loseDescription in _questInformer.LoseDescriptions)
            {
                // MIN_LINE_COUNT is 1, so a newline goes before every line after the first. Keys a
                // and b give localized a, a newline, then localized b; no keys give an empty
                // string.
                if (pushedLinesCount >= MIN_LINE_COUNT)
                {
                    stringBuilder.Append("\n");
                }

                // Each entry is a localization key, not display text.
                var line = ScriptLocalization.Get(loseDescription);

                stringBuilder.Append(line);

                pushedLinesCount++;
            }

            return stringBuilder.ToString();
        }

        private void InitSprite()
        {
            _questLoseSprite.spriteName = _questInformer.LoseSpriteName;
        }

        private void RaiseOnOkCloseButtonClickEvent()
        {
            if (OnOkCloseButtonClick != null)
            {
                OnOkCloseButtonClick();
            }
        }
    }
}
