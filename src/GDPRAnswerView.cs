/*
 * Popup that shows a follow-up message after the player answers the personalized-ads consent
 * question. Init sets the label to one of two fixed texts, and every dismiss control raises the
 * same event, so the caller decides what closing does.
 */
using System;
using UnityEngine;
using CalveVel.View.Popups;

public class GDPRAnswerView : PopupAnimated {

    private const string YES_ANSWER = "Great. We hope you enjoy personalized ad experience. If you ever change " +
                                      "your mind, you can withdraw your consent by enabling “Limit Ad Tracking” " +
                                      "under Settings/Privacy/Advertising on your iOS device and then restarting this app.";
    private const string NO_ANSWER = "MelteRia will not collect your data for personalized advertising in this " +
                                     "app. However, if you authorize MelteRia to personalize your advertising " +
                                     "experience in a different app, we will collect your data in that other " +
                                     "app.";

    [SerializeField] private UIButton _okButton;
    [SerializeField] private UIButton _backBlockTap;
    [SerializeField] private UIButton _closeButton;
    [SerializeField] private UILabel _messageLabel;

    public event Action OnOKButtonClickedEvent;

    private void Start() {
        _okButton.onClick.Add(new EventDelegate(OnOKButtonClicked));
        // The OK button, a tap on the blocking background and the close button all route to one
        // handler, so subscribers cannot tell which one was used.
        _backBlockTap.onClick.Add(new EventDelegate(OnOKButtonClicked));
        _closeButton.onClick.Add(new EventDelegate(OnOKButtonClicked));
    }

    private void OnOKButtonClicked() {
        // With no subscriber a click does nothing, not even closing the popup.
        if (OnOKButtonClickedEvent != null) OnOKButtonClickedEvent();
    }
        
    /// <summary>
    /// Only sets the label: true selects the consent text and false the refusal text. Calling it
    /// again switches the text.
    /// </summary>
    public void Init(bool isAnswerYes) {

        _messageLabel.text = isAnswerYes ? YES_ANSWER : NO_ANSWER;
    }

}
