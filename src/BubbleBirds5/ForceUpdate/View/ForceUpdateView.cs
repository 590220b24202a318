/*
 * Popup that offers an app update and hides the close button when the update is mandatory.
 * ShowParams carries the mandatory flag and the manager's callbacks. Show stores them before the
 * base class runs its show sequence, BeforeShow hides the main panel through a global event, and
 * BeforeHide restores the panel and calls OnHide. Opening, closing and update clicks are logged to
 * analytics under one window name.
 */
using UnityEngine;
using System;
using CalveVel.View.Popups;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Common;

namespace BubbleBirds5.ForceUpdate.View
{
    public class ForceUpdateView : PopupCustom
    {
        /// <summary>
        /// Hides the base parameter type; ForceUpdateManager fills all three fields.
        /// </summary>
        public sealed new class ShowParams : CalveVel.View.Popups.PopupParameters 
        {
            public bool IsForceUpdate;
            public Action OnUpdateVersion = null;
            public Action OnHide = null;
        }

        const string ANALITYCS_WINDOW_NAME = "force_update";
        const string ANALITYCS_WINDOW_TYPE_UPDATE = "update";
        const string ANALITYCS_WINDOW_TYPE_CLOSE = "close";
        
        [SerializeField] UIButton _closeBtn;
        [SerializeField] UIButton _updateVersionBtn;

        private ShowParams _params = null;

        /// <summary>
        /// Button handlers are attached before the base Init runs.
        /// </summary>
        public override void Init()
        {
            _closeBtn.onClick.Add(new EventDelegate(OnCloseClick));
            _updateVersionBtn.onClick.Add(new EventDelegate(OnUpdateClick));
            base.Init();
        }

        public override void Show(CalveVel.View.Popups.PopupParameters param = null)
        {
            if(param != null)
            {
                // A null parameter keeps the previous _params. BeforeShow and OnBackButtonClicked
                // read _params without a null check, so a show must supply ShowParams at least
                // once.
                _params = param as ForceUpdateView.ShowParams;
            }
            base.Show(param);
            CalveVel.Helpers.Singleton.PermanentSingleton<global::Controller.AnalyticsController>.Instance.LogWindowOpening(ANALITYCS_WINDOW_NAME);
        }

        public override void BeforeShow()
        {
            // The close button is inactive for a mandatory update; the back button is blocked
            // separately in OnBackButtonClicked.
            NGUITools.SetActive(_closeBtn.gameObject, !_params.IsForceUpdate);
            NGUITools.SetActive(gameObject, true);
            GE_Common.ChangeShowMainPanel newEvent = new GE_Common.ChangeShowMainPanel();
            newEvent.isShow = false;
            // Tells listeners to hide the main panel while the popup is up; BeforeHide reports the
            // opposite.
            GEvents.Report(newEvent);
            base.BeforeShow();
        }

        public override void BeforeHide()
        {
            GE_Common.ChangeShowMainPanel newEvent = new GE_Common.ChangeShowMainPanel();
            newEvent.isShow = true;
            GEvents.Report(newEvent);

            if(_params != null && _params.OnHide != null)
            {
                // This completes the manager's show-queue entry, so any hide that passes through
                // BeforeHide releases the queue.
                _params.OnHide();
            }
            base.BeforeHide();
        }

        public override void AfterHide()
        {
            base.AfterHide();
        }
        public override void Hide()
        {
            base.Hide();
        }

        public override void OnBackButtonClicked()
        {
            // For a mandatory update the back button does nothing and nothing is logged.
            if (_params.IsForceUpdate)
                return;

            CalveVel.Helpers.Singleton.PermanentSingleton<global::Controller.AnalyticsController>.Instance.LogWindowClosing(ANALITYCS_WINDOW_NAME, ANALITYCS_WINDOW_TYPE_CLOSE);
            base.OnBackButtonClicked();
        }

        /// <summary>
        /// Logs an "update" close even though the popup itself stays open; the manager decides
        /// whether to hide it.
        /// </summary>
        private void OnUpdateClick()
        {
            if(_params != null && _params.OnUpdateVersion != null)
            {
                _params.OnUpdateVersion();
            }
            
            CalveVel.Helpers.Singleton.PermanentSingleton<global::Controller.AnalyticsController>.Instance.LogWindowClosing(ANALITYCS_WINDOW_NAME, ANALITYCS_WINDOW_TYPE_UPDATE);
        }

        private void OnCloseClick()
        {
            CalveVel.Helpers.Singleton.PermanentSingleton<global::Controller.AnalyticsController>.Instance.LogWindowClosing(ANALITYCS_WINDOW_NAME, ANALITYCS_WINDOW_TYPE_CLOSE);
            Hide();
        }
    }
}
