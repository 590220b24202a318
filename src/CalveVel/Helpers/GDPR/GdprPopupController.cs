/*
 * Connects the GDPR panel's buttons and window-state events to the base popup controller's
 * agreement handling. When the popup was opened through ShowImpl, pressing agree hides the panel,
 * and agreement is applied once the window system reports the panel fully hidden. Otherwise
 * agreement is applied straight away.
 */
using BubbleBirds5.GlobalEvents;
using UnityEngine;
using Melteria.Gdpr;

namespace CalveVel.Helpers.GDPR
{
    public sealed class GdprPopupController : GDPRPopupControllerBase
    {
        [SerializeField]
        private GDPRPanelView _gdprPanelView;

        // check for displaying after normal launch
        private bool _isDisplayedNormally;

        protected override void ShowImpl()
        {
            _isDisplayedNormally = true;
            NGUITools.SetActive(_gdprPanelView.gameObject, true);
            _gdprPanelView.Show();
        }

        /// <summary>
        /// Handlers are added here and removed in OnDestroy, so each instance keeps its
        /// subscriptions only while it is alive.
        /// </summary>
        private void Awake()
        {
            _gdprPanelView.OnUrlButtonClickedEvent += OnLearnMoreClick;
            _gdprPanelView.OnYesButtonClickedEvent += OnAgreeButtonClickImpl;
            GEvents.AddListener<GE_Common.ChangeStateWindow>(OnPopupStateChange);
        }

        private void OnDestroy()
        {
            _gdprPanelView.OnUrlButtonClickedEvent -= OnLearnMoreClick;
            _gdprPanelView.OnYesButtonClickedEvent -= OnAgreeButtonClickImpl;
            GEvents.RemoveListener<GE_Common.ChangeStateWindow>(OnPopupStateChange);
        }

        void OnPopupStateChange(GE_Common.ChangeStateWindow popupData)
        {
            // Any AfterHide of a GDPRPanelView counts as agreement, whatever closed the panel.
            if (popupData.typeWindow == typeof(GDPRPanelView) && popupData.state == global::CalveVel.View.Popups.StateWindow.AfterHide) OnAgreeButtonClick();
        }
        
        private void OnAgreeButtonClickImpl()
        {
            if (_isDisplayedNormally)
            {
                _gdprPanelView.Hide();
            }
            else
            {
                OnAgreeButtonClick();
            }
        }
	}
}
