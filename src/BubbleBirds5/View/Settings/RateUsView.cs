/*
 * Shows a rate-us popup that passes its button clicks on as two events and logs review presented
 * and submitted events to the analytics singleton. The rate button and the optional label both go
 * through one handler, which logs the submission before raising RateButtonClicked; the later and
 * close buttons both raise LaterButtonClicked. Show keeps its parameters so that Hide can run an
 * optional callback, and AfterHide turns the popup off and marks its entry in the show queue
 * completed.
 */
using BubbleBirds5.View.Animation;
using BubbleBirds5.Queue;
using Controller;
using System;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using CalveVel.View.Popups;

namespace BubbleBirds5.View.Settings
{
    public class RateUsView : PopupCustom
    {
        public event Action RateButtonClicked;
        public event Action LaterButtonClicked;

        [SerializeField] private UIButton _rateButton;
        [SerializeField] private ButtonAnimator _rateUsButtonAnimator;
        [SerializeField] private UIButton _laterButton;
        [SerializeField] private UIButton _closeButton;
        [SerializeField] private UILabel _rateUsSprite;
        [SerializeField] private ButtonAnimator _rateUsSpriteAnimator;

        private const float BIRD_ANIMATON_DELAY = 6f;

        private ShowParameters showParam;

        private void Awake()
        {
            // The label is optional and gets a click handler only when it is assigned.
            if (_rateUsSprite != null)
            {
                UIEventListener.Get(_rateUsSprite.cachedGameObject).onClick = RateUsSpriteOnClick;
            }
            _laterButton.onClick.Add(new EventDelegate(LaterButtonOnClick));
            // Closing counts the same as choosing later.
            _closeButton.onClick.Add(new EventDelegate(LaterButtonOnClick));
            _rateButton.onClick.Add(new EventDelegate(RateButtonOnClick));
        }

        private void RateUsSpriteOnClick(GameObject go) => RateButtonOnClick();

        private void LaterButtonOnClick() => LaterButtonClicked?.Invoke();

        private void RateButtonOnClick()
        {
            PermanentSingleton<AnalyticsController>.Instance.LogReviewSubmitted();
            RateButtonClicked?.Invoke();
        }

        public override void Show(PopupParameters param = null)
        {
            // The as cast yields null for a missing parameter or any other parameter type, and
            // Hide then skips the callback.
            showParam = param as ShowParameters;

            base.Show(param);

            PermanentSingleton<AnalyticsController>.Instance.LogReviewPresented();
        }

        public override void BeforeShow()
        {
            NGUITools.SetActive(gameObject, true);

            // Each animator is optional; both play the "Twitch" clip with different numeric
            // arguments.
            if (_rateUsButtonAnimator != null)
            {
                _rateUsButtonAnimator.Play("Twitch", 0.2f, 4);
            }
            if (_rateUsSpriteAnimator != null)
            {
                _rateUsSpriteAnimator.Play("Twitch", 2, 4);
            }
        }

        public override void BeforeHide()
        {
            base.BeforeHide();
        }

        public override void Hide()
        {
            base.Hide();

            // The callback runs right after base.Hide returns, not in AfterHide.
            if (showParam != null && showParam.hideCallback != null)
            {
                showParam.hideCallback();
            }
        }

        public override void AfterHide()
        {
            base.AfterHide();

            NGUITools.SetActive(gameObject, false);
            // Reports the queue item under the "keyQueueRateUs" key as completed, after the popup
            // has been turned off.
            PermanentSingleton<ShowQueueController>.Instance.CompletedItem("keyQueueRateUs");
        }

        /// <summary>
        /// Carries an optional action for Show that Hide invokes.
        /// </summary>
        public class ShowParameters : PopupParameters
        {
            public Action hideCallback;
        }
    }
}
