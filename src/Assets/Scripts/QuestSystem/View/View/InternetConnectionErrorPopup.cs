/*
 * Popup for a connection error. Its try-later and close buttons both raise
 * OnCloseTryLaterButtonClickEvent, so listeners cannot tell which one was pressed.
 */
using System;
using UnityEngine;
using CalveVel.View.Popups;

namespace Assets.Scripts.QuestSystem.View.View
{
    public class InternetConnectionErrorPopup : PopupAnimated
    {
        public event Action OnCloseTryLaterButtonClickEvent;

        [SerializeField]
        private UIButton _tryLaterButton;
        [SerializeField]
        private UIButton _closeButton;

        private void Start()
        {
            _tryLaterButton.onClick.Add(new EventDelegate(RaiseOnCloseTryLaterButtonClickEvent));
            _closeButton.onClick.Add(new EventDelegate(RaiseOnCloseTryLaterButtonClickEvent));
        }

        public override void BeforeShow()
        {
            // The popup's GameObject is activated first, so the base show logic runs on an active
            // object.
            NGUITools.SetActive(gameObject, true);
            base.BeforeShow();
        }

        private void RaiseOnCloseTryLaterButtonClickEvent()
        {
            if (OnCloseTryLaterButtonClickEvent != null) OnCloseTryLaterButtonClickEvent();
        }
    }
}
