/*
 * Small popup with close, achievements and leaderboard buttons. Close hides the popup through
 * Hide, and the other two only raise events for subscribers. The game object is switched on before
 * showing and off after hiding.
 */
using System;
using UnityEngine;
using CalveVel.View.Popups;

public class GPGSPopup : PopupAnimated
{
    [SerializeField] 
    private UIButton _closeButton;
    
    [SerializeField]
    private UIButton _achievementsButton;
    
    [SerializeField]
    private UIButton _leaderBoardButton;

    public event Action AchieventButtonClickEvent;
    public event Action LeaderboardButtonClickEvent;

    private void Awake()
    {
        _closeButton.onClick.Add(new EventDelegate(CloseButtonOnClick));
        _achievementsButton.onClick.Add(new EventDelegate(AchievementButtonOnClick));
        _leaderBoardButton.onClick.Add(new EventDelegate(LeaderboardButtonOnClick));
    }

    public override void Show()
    {
        base.Show();
    }

    /// <summary>
    /// Replaces the base BeforeShow entirely, activating the object so the show can run on it.
    /// </summary>
    public override void BeforeShow()
    {
        NGUITools.SetActive(gameObject, true);
    }

    public override void AfterHide()
    {
        // Base cleanup runs before the object is deactivated.
        base.AfterHide();
        NGUITools.SetActive(gameObject, false);
    }

    private void CloseButtonOnClick()
    {
        Hide();
    }

    private void AchievementButtonOnClick()
    {
        if (AchieventButtonClickEvent != null) AchieventButtonClickEvent();
    }

    private void LeaderboardButtonOnClick()
    {
        if (LeaderboardButtonClickEvent != null) LeaderboardButtonClickEvent();
    }

}
