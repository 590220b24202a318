/*
 * Challenges popup with an active tab and a completed tab, each backed by a
 * UIChallengesScroll-style list. Show reads ChallengesPopupParams, then AnimShowWindow hides the
 * main panel, calls BeforeShow and slides _movePart in from x = _windowXSize to 0. AfterShow,
 * which sends analytics, runs only when that tween completes. Closing runs through CustomHide,
 * which unsubscribes and slides the panel back out, calling base.Hide only at the end of the
 * tween. While the popup is open, ChangeStateChallenges events refresh both lists and the
 * completed counter.
 */
using BubbleBirds5.Challenges.Logic;
using BubbleBirds5.Controller;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Challenges;
using static BubbleBirds5.GlobalEvents.GE_Common;
using DG.Tweening;
using CalveVel.Helpers.Singleton;
using CalveVel.View.Popups;
using UnityEngine;

namespace BubbleBirds5.Challenges.UI
{
    public class ChallengesView : PopupCustom
    {
        [SerializeField]
        private GameObject tabActiveChallenges;

        [SerializeField]
        private GameObject tabCompletedChallenges;

        [SerializeField]
        private UIScrollChallenges activeScrollChallenges;

        [SerializeField]
        private UIScrollChallenges completedScrollChallenges;

        [SerializeField]
        private Transform _movePart;

        [SerializeField]
        private float _windowXSize = 400f;

        /// <summary>
        /// Used as the tween duration in seconds for both slides, not as a speed.
        /// </summary>
        [SerializeField]
        private float _speedMove = 1f;

        [SerializeField]
        private UIButton _CloseButton;

        [SerializeField]
        private UIButton _addCloseButton;

        [SerializeField]
        private UILabel _lbNumberCompleted;

        /// <summary>
        /// Static so AfterShow can report where the popup was opened from.
        /// </summary>
        public static string openLocation;

        private ChallengesPopupParams popupParams;

        private void Awake()
        {
            // Both close buttons use CustomHide so the slide-out animation and listener cleanup
            // always run.
            _CloseButton.onClick.Add(new EventDelegate(CustomHide));
            _addCloseButton.onClick.Add(new EventDelegate(CustomHide));
        }

        public override void BeforeShow()
        {
            // Subscription paired with the RemoveListener in CustomHide.
            GEvents.AddListener<ChangeStateChallenges>(UpdateScroll);
            NGUITools.SetActive(base.gameObject, true);
            UpdateScroll();
            ShowActiveChallenges();
            base.BeforeShow();
        }

        public override void Show(PopupParameters param)
        {
            // The parameter must be a ChallengesPopupParams or the cast throws.
            popupParams = (ChallengesPopupParams)param;
            openLocation = popupParams.location;
            // With no tab requested and at least one challenge currently complete, the active tab
            // is shown with its scroll reset to the start.
            if (popupParams.needOpenTab == ChallengesPopupParams.OpenTab.none && PermanentSingleton<ChallengesController>.Instance.NumberCurrentCompleteChallenges > 0)
            {
                ShowActiveChallenges();
                activeScrollChallenges.ResetScrollPosition();
            }
            isNeedAnimataion = false;
            base.Show(param);
            AnimShowWindow();
            // An explicit tab request is applied after the slide starts and overrides the default
            // tab chosen in BeforeShow.
            if (popupParams != null && popupParams.needOpenTab != ChallengesPopupParams.OpenTab.none)
            {
                if (popupParams.needOpenTab == ChallengesPopupParams.OpenTab.active)
                {
                    ShowActiveChallenges();
                }
                if (popupParams.needOpenTab == ChallengesPopupParams.OpenTab.completed)
                {
                    ShowCompletedChallenges();
                }
            }
        }

        public override void AfterShow()
        {
            base.AfterShow();
            // Reports the total as ended conditions plus currently complete challenges, followed
            // by the completed count and the opening location.
            PermanentSingleton<global::Controller.AnalyticsController>.Instance.AchievementOpen(PermanentSingleton<ChallengesController>.Instance.NumberEndConditionAllChallenges() + PermanentSingleton<ChallengesController>.Instance.NumberCurrentCompleteChallenges, PermanentSingleton<ChallengesController>.Instance.NumberCurrentCompleteChallenges, openLocation);
        }

        public override void CustomHide()
        {
            base.CustomHide();
            GEvents.RemoveListener<ChangeStateChallenges>(UpdateScroll);
            AnimHideWindow();
        }

        /// <summary>
        /// Any external hide is redirected to CustomHide, so the popup always animates out.
        /// </summary>
        public override void Hide()
        {
            CustomHide();
        }

        private void AnimShowWindow()
        {
            ChangeShowMainPanel changeShowMainPanel = new ChangeShowMainPanel();
            changeShowMainPanel.isShow = false;
            GEvents.Report(changeShowMainPanel);
            // Places the panel _windowXSize units to the right (400 by default) before it slides
            // to x = 0 over _speedMove seconds.
            _movePart.localPosition = new Vector3(_windowXSize, 0f);
            BeforeShow();
            Singleton<PopupAnimatedController>.Instance.ShowDarkBack(this);
            DOTween.To(() => _movePart.localPosition, delegate(Vector3 x)
            {
                _movePart.localPosition = x;
            }, new Vector3(0f, 0f), _speedMove).SetEase(Ease.Linear).OnComplete(delegate
                    {
                        AfterShow();
                    });
        }

        private void AnimHideWindow()
        {
            BeforeHide();
            ChangeShowMainPanel changeShowMainPanel = new ChangeShowMainPanel();
            changeShowMainPanel.isShow = true;
            GEvents.Report(changeShowMainPanel);
            // The existence check avoids creating the controller just to hide the dark background.
            if (Singleton<PopupAnimatedController>.Exist)
            {
                Singleton<PopupAnimatedController>.Instance.HideDarkBack(this);
            }
            DOTween.To(() => _movePart.localPosition, delegate(Vector3 x)
            {
                _movePart.localPosition = x;
            }, new Vector3(_windowXSize, 0f), _speedMove).SetEase(Ease.Linear).OnComplete(delegate
                    {
                        base.Hide();
                    });
        }

        private void ShowCompletedChallenges()
        {
            NGUITools.SetActive(tabActiveChallenges, false);
            NGUITools.SetActive(tabCompletedChallenges, true);
            completedScrollChallenges.UpdatePanel();
        }

        private void ShowActiveChallenges()
        {
            NGUITools.SetActive(tabCompletedChallenges, false);
            NGUITools.SetActive(tabActiveChallenges, true);
            activeScrollChallenges.UpdatePanel();
            UpdateNumberCompleted();
        }

        public void OnClickActiveChallenges()
        {
            PermanentSingleton<AudioManager>.Instance.PlayEffect(AudioManager.ClipType.TapButton);
            ShowActiveChallenges();
        }

        public void OnClickCompletedChallenges()
        {
            PermanentSingleton<AudioManager>.Instance.PlayEffect(AudioManager.ClipType.TapButton);
            ShowCompletedChallenges();
        }

        /// <summary>
        /// The optional parameter lets this method serve both as the event handler and as a direct
        /// call.
        /// </summary>
        private void UpdateScroll(ChangeStateChallenges param = null)
        {
            activeScrollChallenges.Refresh();
            completedScrollChallenges.Refresh();
            UpdateNumberCompleted();
        }

        private void UpdateNumberCompleted()
        {
            // Shows finished conditions against three times the condition count; for example, 10
            // conditions display as "x of 30".
            _lbNumberCompleted.text = string.Format("{0} of {1}", PermanentSingleton<ChallengesController>.Instance.NumberEndConditionAllChallenges(), PermanentSingleton<ChallengesController>.Instance.CountConditionAllChallenge * 3);
        }
    }
}
