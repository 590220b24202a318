/*
 * Consent panel that turns its four buttons into four events and does nothing else itself. Opening
 * the policy link, recording the answer and closing the panel are all left to subscribers.
 */
using System;
using UnityEngine;
using CalveVel.View.Popups;

public class GDPRPanelView : PopupAnimated {
    private const string POLICY_URL = "http://publisher.example/policy";

    [SerializeField] private UIButton _closeButton;
    [SerializeField] private UIButton _yesButton;
    [SerializeField] private UIButton _noButton;
    [SerializeField] private UIButton _urlButton;

    public event Action OnYesButtonClickedEvent;
    public event Action OnNoButtonClickedEvent;
    public event Action OnCloseButtonClickedEvent;
    public event Action OnUrlButtonClickedEvent;

    private void Start() {
        // The close and No buttons are optional and are skipped when unassigned; Yes and the link
        // button must be assigned or Start throws.
        if (_closeButton != null) _closeButton.onClick.Add(new EventDelegate(OnCloseButtonClicked));
        _yesButton.onClick.Add(new EventDelegate(OnYesButtonClicked));
        if (_noButton != null) _noButton.onClick.Add(new EventDelegate(OnNoButtonClicked));
        _urlButton.onClick.Add(new EventDelegate(OnUrlButtonClicked));
    }

    private void OnCloseButtonClicked() {
        if (OnCloseButtonClickedEvent != null) OnCloseButtonClickedEvent();
    }

    private void OnYesButtonClicked() {
        if (OnYesButtonClickedEvent != null) OnYesButtonClickedEvent();
    }

    private void OnNoButtonClicked() {
        if (OnNoButtonClickedEvent != null) OnNoButtonClickedEvent();
    }
        
    private void OnUrlButtonClicked() {
        if (OnUrlButtonClickedEvent != null) OnUrlButtonClickedEvent();
    }

    /// <summary>
    /// Empty override with no base call, so a back-button press routed to this panel is ignored and
    /// the player must use a button.
    /// </summary>
    public override void OnBackButtonClicked() {
        // pass
    }
}
