/*
 * Popup that announces the bonus location in one of two layouts, chosen by ShowParams.IsAvailable.
 * Show switches the controls and then calls the base Show. The go button calls OnClickOk, the ok,
 * close and back paths call OnHide, and each path then hides the popup.
 */
using System;
using UnityEngine;
using CalveVel.View.Popups;

namespace BubbleBirds5.BonusLocation.View
{
    public class BonusLocationNewsWindow : PopupCustom
    {
        [SerializeField] private UIButton _okButton;
        [SerializeField] private UIButton _winRaraChestsButton;
        [SerializeField] private UIButton _closeButton;
        
        [SerializeField] private UILabel _newLabel;
        [SerializeField] private UILabel _lvlLabel;
        [SerializeField] private UISprite _bloclSprite;

        private ShowParams _params;

        public override void Show(PopupParameters param = null)
        {
            // Parameters of any other type leave _params null: the controls keep their current
            // states, base.Show receives null, and the button handlers skip their callbacks.
            _params = param as ShowParams;

            if (_params != null)
            {
                // When unavailable, the ok button, the lock sprite and a label holding BlockText
                // are shown; when available, the go button and the new label are shown instead.
                NGUITools.SetActive(_okButton.gameObject, !_params.IsAvailable);
                NGUITools.SetActive(_lvlLabel.gameObject, !_params.IsAvailable);
                NGUITools.SetActive(_bloclSprite.gameObject, !_params.IsAvailable);

                NGUITools.SetActive(_winRaraChestsButton.gameObject, _params.IsAvailable);
                NGUITools.SetActive(_newLabel.gameObject, _params.IsAvailable);

                if (!_params.IsAvailable)
                {
                    _lvlLabel.text = _params.BlockText;
                }
            }

            base.Show(_params);
        }

        public override void BeforeShow()
        {
            // The object is activated before the base hook runs, and AfterHide deactivates it only
            // after base.AfterHide, so both base hooks run on an active object.
            NGUITools.SetActive(gameObject, true);
            base.BeforeShow();
        }

        public override void AfterHide()
        {
            base.AfterHide();
            NGUITools.SetActive(gameObject, false);
        }

        public override void OnBackButtonClicked()
        {
            RaiseOnCloseButtonClickEvent();

            base.OnBackButtonClicked();
        }

        private void Start()
        {
            // Clearing before adding leaves a single handler per button, even if these lists were
            // already filled in the scene.
            _winRaraChestsButton.onClick.Clear();
            _winRaraChestsButton.onClick.Add(new EventDelegate(RaiseGoToBonusLocationBtnClick));

            _okButton.onClick.Clear();
            _okButton.onClick.Add(new EventDelegate(RaiseOnCloseButtonClickEvent));

            _closeButton.onClick.Clear();
            _closeButton.onClick.Add(new EventDelegate(RaiseOnCloseButtonClickEvent));
        }

        private void RaiseGoToBonusLocationBtnClick()
        {
            // Going to the location does not invoke OnHide; only the closing paths do.
            if (_params != null && _params.OnClickOk != null)
            {
                _params.OnClickOk();
            }

            Hide();
        }

        private void RaiseOnCloseButtonClickEvent()
        {
            if (_params != null && _params.OnHide != null)
            {
                _params.OnHide();
            }

            Hide();
        }

        public class ShowParams : PopupParameters
        {
            public Action OnClickOk;
            public Action OnHide;

            public bool IsAvailable;
            public string BlockText;
        }
    }
}
