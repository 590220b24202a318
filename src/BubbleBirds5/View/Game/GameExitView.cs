/*
 * Asks the player to confirm quitting or retrying. Show(exitPopup) sets the mode and the texts,
 * then opens the popup. Yes raises the exit or retry event for that mode. No and Close both raise
 * NoButtonClicked and hide the popup. Yes does not hide the popup itself and leaves that to
 * whoever handles its event.
 */
using System;
using I2.Loc;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Permanents;
using BubbleBirds5.Model.Permanents;
using BubbleBirds5.Settings;
using UnityEngine;
using CalveVel.Helpers.Singleton;


namespace BubbleBirds5.View.Game
{
	public class GameExitView : CalveVel.View.Popups.PopupAnimated
	{
		public event Action YesButtonClickedExit;
		public event Action YesButtonClickedRetry;
		public event Action NoButtonClicked;

		[SerializeField] private UIButton _yesButton;
		[SerializeField] private UIButton _noButton;
		[SerializeField] private UIButton _closeButton;
		[SerializeField] private UILabel _titleLabel;
		[SerializeField] private UILabel _messageLabel;

		private bool _exitPopup;

		private void Awake()
		{
			_noButton.onClick.Add(new EventDelegate(NoButtonOnClick));
			_closeButton.onClick.Add(new EventDelegate(NoButtonOnClick));
			_yesButton.onClick.Add(new EventDelegate(YesButtonOnClick));
		}

		private void NoButtonOnClick()
		{
			if (NoButtonClicked != null)
				NoButtonClicked();
			Hide();
		}

		private void YesButtonOnClick()
		{
			// _exitPopup, set by Show, decides which of the two Yes events is raised.
			if (_exitPopup)
			{
				if (YesButtonClickedExit != null)
					YesButtonClickedExit();
			}
			else
			{
				if (YesButtonClickedRetry != null)
					YesButtonClickedRetry();
			}
		}

		public void Show(bool exitPopup)
		{
			_exitPopup = exitPopup;
			_titleLabel.text = !exitPopup ? string.Format("{0}?", ScriptLocalization.Get("Common/Retry")) : string.Format("{0}?", ScriptLocalization.Get("Common/Quit"));
			// With unlimited lives active, the message names the action to confirm; otherwise it
			// shows the lose-life text in both modes.
			if (PermanentSingleton<PermanentController>.Instance.IsActive(PermanentType.UnlimLives))
			{
				_messageLabel.text = !exitPopup ? ScriptLocalization.Get("Common/Restart") : ScriptLocalization.Get("Common/Retry");
			}
			else
			{
				_messageLabel.text = ScriptLocalization.Get("CommonView/GameExit/LoseLife");
			}
			Show();
		}

		public override void BeforeShow()
		{
			// The lose-heart sound plays on every opening, whichever mode is shown.
			PermanentSingleton<AudioManager>.Instance.PlayEffect(AudioManager.ClipType.LoseHeart);
			NGUITools.SetActive(this.gameObject, true);
			base.BeforeShow();
		}

		public override void AfterHide()
		{
			base.AfterHide();
			// The object is deactivated once hiding finishes and is reactivated in BeforeShow.
			NGUITools.SetActive(this.gameObject, false);
		}
	}
}
