/*
 * Quit-confirmation popup: Quit raises OnQuitButtonClickEvent for the caller to handle, while
 * Resume and Close both just hide the popup. BeforeShow activates the object before the base popup
 * logic runs.
 */
using System;
using UnityEngine;
using CalveVel.View.Popups;

public class ExitFromGameView : PopupCustom
{
	public event Action OnQuitButtonClickEvent;

	public override void BeforeShow()
	{
		NGUITools.SetActive(base.gameObject, true);
		base.BeforeShow();
	}

	private void Awake()
	{
		_QuitBtn.onClick.Add(new EventDelegate(CloseGame));
		_ResumeBtn.onClick.Add(new EventDelegate(Hide));
		_CloseBtn.onClick.Add(new EventDelegate(Hide));
	}

	private void CloseGame()
	{
		if (this.OnQuitButtonClickEvent != null)
		{
			this.OnQuitButtonClickEvent();
		}
	}

	[SerializeField]
	private UIButton _QuitBtn;
	[SerializeField]
	private UIButton _ResumeBtn;
	[SerializeField]
	private UIButton _CloseBtn;

	public class ExitFromGameParameters : PopupParameters
	{
	}
}
