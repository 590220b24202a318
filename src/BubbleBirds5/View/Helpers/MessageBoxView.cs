/*
 * Popup for one message box with five buttons and two display modes. Show stores the parameters,
 * fills the text, enables the buttons for the chosen set and picks the title. animate mode then
 * runs through PopupCustom's show and hide. onTop mode runs the show hooks directly and hides by
 * fading the backdrop, then calls AfterHide 0.15 s later. Every button records its DialogResult
 * and hides the popup. AfterHide deactivates the object and then hands the result and tag object
 * to the callback. The other overrides read the parameters stored by Show, so Show must run first.
 */
using System;
using UnityEngine;
using CalveVel.View.Popups;
using BubbleBirds5.Controller;
using BubbleBirds5.Settings;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.View.Helpers
{
    public class MessageBoxView : PopupCustom
    {
        [SerializeField]
        private UIButton _okButton;
        [SerializeField]
        private UIButton _cancelButton;
        [SerializeField]
        private UIButton _yesButton;
        [SerializeField]
        private UIButton _noButton;
        [SerializeField]
        private UIButton _retryButton;
        [SerializeField]
        private UISprite backBlockTap;
        [SerializeField]
        private UITable _buttonsTable;
        [SerializeField]
        private UILabel _messageLabel;
        [SerializeField]
        private UILabel _messageBoxIconLabel;

        /// <summary>
        /// Captured on each Show and used once, in AfterHide.
        /// </summary>
        private Action<MessageBox.DialogResult, object> _callback;
        private object _tagObj;

        /// <summary>
        /// Written by SendResult before hiding; read by AfterHide and by subclasses that act on the
        /// answer.
        /// </summary>
        protected MessageBox.DialogResult _result;

        private ShowParameters curParam;

        protected ShowParameters Param
        {
            get { return curParam; }
        }

        /// <summary>
        /// idShowMsg defaults to empty, which means the message is not tied to a never-show-again
        /// counter.
        /// </summary>
        public class ShowParameters : PopupParameters
        {
            public string message;
            public MessageBox.MessageBoxIcon icon;
            public MessageBox.MessageBoxButtons buttons;
            public Action<MessageBox.DialogResult, object> callback;
            public MessageBox.ShowType typeShow;
            public object tagObj;
            public string idShowMsg = string.Empty;
        }

        /// <summary>
        /// Button handlers are attached once, for the lifetime of the view.
        /// </summary>
        private void Awake()
        {
            _okButton.onClick.Add(new EventDelegate(OkButtonOnClick));
            _cancelButton.onClick.Add(new EventDelegate(CancelButtonOnClick));
            _yesButton.onClick.Add(new EventDelegate(YesButttonOnClick));
            _noButton.onClick.Add(new EventDelegate(NoButtonOnClick));
            _retryButton.onClick.Add(new EventDelegate(RetryButtonOnClick));
        }

        private void OkButtonOnClick()
        {
            SendResult(MessageBox.DialogResult.Ok);
        }

        private void CancelButtonOnClick()
        {
            SendResult(MessageBox.DialogResult.Cancel);
        }

        private void YesButttonOnClick()
        {
            SendResult(MessageBox.DialogResult.Yes);
        }

        private void NoButtonOnClick()
        {
            SendResult(MessageBox.DialogResult.No);
        }

        private void RetryButtonOnClick()
        {
            SendResult(MessageBox.DialogResult.Retry);
        }

        /// <summary>
        /// The result must be stored before Hide, because AfterHide reports whatever is held here.
        /// </summary>
        private void SendResult(MessageBox.DialogResult result)
        {
            _result = result;
            Hide();
        }

        /// <summary>
        /// Cancels any pending AfterHide from an earlier onTop hide, so a quick re-show in either
        /// mode is not deactivated by it; onTop fades the backdrop to 160/255 alpha in 0.15 s.
        /// </summary>
        public override void BeforeShow()
        {
            CancelInvoke(nameof(AfterHide));
            if (curParam.typeShow == MessageBox.ShowType.onTop)
            {
                TweenAlpha.Begin(backBlockTap.gameObject, 0.15f, 160f / 255f, 0f);
            }
            else
            {
                // Animate mode sets the backdrop to black at alpha 1/255: almost invisible, but
                // not fully transparent.
                backBlockTap.color = ( Color.black * 1/255 );
            }

            // The object is activated before the table is flagged, so the flagged reposition
            // applies to the visible buttons.
            NGUITools.SetActive(gameObject, true);
            _buttonsTable.repositionNow = true;
        }

        /// <summary>
        /// onTop fades the backdrop back to 1/255 and schedules AfterHide to match the 0.15 s fade;
        /// animate uses the base hide hook instead.
        /// </summary>
        public override void BeforeHide()
        {
            if (curParam.typeShow == MessageBox.ShowType.onTop)
            {
                TweenAlpha.Begin(backBlockTap.gameObject, 0.15f, 1 / 255f, 0f);
                Invoke(nameof(AfterHide), 0.15f); 
            }
            if (curParam.typeShow == MessageBox.ShowType.animate)
            {
                base.BeforeHide();
            }
        }

        public override void AfterShow()
        {
            _buttonsTable.Reposition();
        }

        /// <summary>
        /// Expects a ShowParameters instance; its fields drive every later hook until the next
        /// Show.
        /// </summary>
        public override void Show(PopupParameters param = null)
        {
            curParam = param as ShowParameters;
            _callback = curParam.callback;
            _tagObj = curParam.tagObj;
            _messageLabel.text = curParam.message;

            // Makes the label rebuild its text immediately instead of waiting for its own update.
            _messageLabel.MarkAsChanged();
            _messageLabel.UpdateNGUIText();

            SetActiveButtons(curParam.buttons);

            // The icon label is optional; views without one simply show no title.
            if (_messageBoxIconLabel != null)
            {
                _messageBoxIconLabel.text = GetTextForIcon(curParam.icon);
            }

            if (curParam.typeShow == MessageBox.ShowType.onTop)
            {
                ShowOnTop();
            }
            else
            {
                base.Show(param);
            }
        }

        private string GetTextForIcon(MessageBox.MessageBoxIcon icon)
        {
            switch (icon)
            {
                case MessageBox.MessageBoxIcon.Error:
                    return GameplaySettings.Messages.MsgTitleError;
                case MessageBox.MessageBoxIcon.Warning: 
			        return GameplaySettings.Messages.MsgTitleWarning;
                case MessageBox.MessageBoxIcon.Info: 
			        return GameplaySettings.Messages.MsgTitleInfo;
                case MessageBox.MessageBoxIcon.Question: 
			        return GameplaySettings.Messages.MsgTitleQuestion;
                case MessageBox.MessageBoxIcon.Quit: 
			        return GameplaySettings.Messages.MsgTitleExit;
                case MessageBox.MessageBoxIcon.LuckyBox:
                    return GameplaySettings.Messages.MsgTitleLuckyBox;
                default:
			        return GameplaySettings.Messages.MsgTitleInfo;
            }
        }

        /// <summary>
        /// Centres the popup horizontally while keeping y and z, runs both show hooks back to back
        /// and marks it shown. It also plays the open sound, but only if the AudioManager is
        /// already initialised.
        /// </summary>
        private void ShowOnTop()
        {
            transform.localPosition = new Vector3(0f, transform.localPosition.y, transform.localPosition.z);
            BeforeShow();
            AfterShow();
            Showed = true;
            SetHandlers();

            if (PermanentSingleton<AudioManager>.IsInitied())
            {
                PermanentSingleton<AudioManager>.Instance.PlayEffect(_audioClipOpen, 1f, 1f, -1);
            }
        }

        /// <summary>
        /// Every button is switched off first, so leftovers from a previous set never remain. The
        /// Switch sets enable the same buttons as their plain counterparts.
        /// </summary>
        private void SetActiveButtons(MessageBox.MessageBoxButtons buttons)
        {
            DisableButtons();
            switch (buttons)
            {
                case MessageBox.MessageBoxButtons.Ok:
                    NGUITools.SetActive(_okButton.gameObject, true);
                    break;
                case MessageBox.MessageBoxButtons.OkCancel:
                case MessageBox.MessageBoxButtons.SwitchOkCancel:
                    NGUITools.SetActive(_okButton.gameObject, true);
                    NGUITools.SetActive(_cancelButton.gameObject, true);
                    break;
                case MessageBox.MessageBoxButtons.YesNo:
                case MessageBox.MessageBoxButtons.SwitchYesNo:
                    NGUITools.SetActive(_yesButton.gameObject, true);
                    NGUITools.SetActive(_noButton.gameObject, true);
                    break;
                case MessageBox.MessageBoxButtons.YesNoCancel:
                    NGUITools.SetActive(_yesButton.gameObject, true);
                    NGUITools.SetActive(_noButton.gameObject, true);
                    NGUITools.SetActive(_cancelButton.gameObject, true);
                    break;
                case MessageBox.MessageBoxButtons.RetryCancel:
                    NGUITools.SetActive(_retryButton.gameObject, true);
                    NGUITools.SetActive(_cancelButton.gameObject, true);
                    break;
            }
        }

        private void DisableButtons()
        {
            NGUITools.SetActive(_okButton.gameObject, false);
            NGUITools.SetActive(_cancelButton.gameObject, false);
            NGUITools.SetActive(_yesButton.gameObject, false);
            NGUITools.SetActive(_noButton.gameObject, false);
            NGUITools.SetActive(_retryButton.gameObject, false);
        }

        /// <summary>
        /// onTop has no base hide path: BeforeHide starts the fade and schedules AfterHide itself.
        /// </summary>
        public override void Hide()
        {
            if (curParam.typeShow == MessageBox.ShowType.animate)
            {
                base.Hide();
            }
            else
            {
                BeforeHide();
            }
        }

        /// <summary>
        /// The back button always answers Cancel, even when only an Ok button is visible.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            CancelButtonOnClick();
        }

        /// <summary>
        /// onTop clears the message text. The callback runs last, after the object is deactivated,
        /// so it can open another message box.
        /// </summary>
        public override void AfterHide()
        {
            base.AfterHide();
            if (curParam.typeShow == MessageBox.ShowType.onTop)
            {
                _messageLabel.text = string.Empty;
            }
            NGUITools.SetActive(gameObject, false);
            if (_callback != null)
            {
                _callback(_result, _tagObj);
            }
        }
    }
}
