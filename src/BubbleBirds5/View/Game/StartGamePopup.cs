/*
 * Shows the level-start popup with the goal for the level. Show activates the popup and its inner
 * view, grows the inner view from 0.2 to full scale over a dark backdrop, and when that tween ends
 * starts a two-second wait that calls Hide. Hide shrinks the inner view to zero; once that tween
 * ends, it deactivates the inner view and calls the base Hide. The skip button can cut the
 * sequence short. The isHide flag, shared by Skip, Hide and the hide-tween callback, blocks a
 * second skip while the popup is closing.
 */
using System.Collections;
using BubbleBirds5.Controller;
using BubbleBirds5.Model.Level;
using DG.Tweening;
using UnityEngine;
using CalveVel.View.Popups;

namespace BubbleBirds5.View.Game
{
    /// <summary>
    /// Popup show start game with goals
    /// </summary>
    public class StartGamePopup : PopupAnimated
    {
        [SerializeField]
        private GoalContainer _goalContainer;
        
        [SerializeField] 
        private GameObject _innerView;

        [SerializeField] 
        private UIButton _btnSkip;

        /// <summary>
        /// True from the start of Hide until its shrink tween finishes; Skip checks it.
        /// </summary>
        private bool isHide;
        
        private void Awake()
        {
            _btnSkip.onClick.Add(new EventDelegate(Skip));
            SetAudioClipOpen(AudioManager.ClipType.PopupLevelStart);
        }

        /// <summary>
        /// Call before Show so the right goal object is already active when the popup appears.
        /// </summary>
        public void LoadPoupap(LevelGoal goal)
        {
            HidePoupap();
            _goalContainer.SetGoal(goal);
        }

        public void HidePoupap()
        {
            StopCoroutine("WaitStartAnimPopup");
        }
        
        private void OnDisable()
        {
            HidePoupap();
        }

        public override void Show()
        {
            NGUITools.SetActive(gameObject, true);
            NGUITools.SetActive(_innerView, true);
            isNeedAnimataion = false;
            AnimPopup();
            base.Show();
        }

        private void Skip()
        {
            if (!isHide)
            {
                // The grow tween is tagged with SetTarget(this), so killing by target stops it
                // before its OnComplete runs, and the two-second auto-hide is never started.
                DOTween.Kill(this);
                Hide();
            }
        }

        private void AnimPopup()
        {
            // Starting from 0.2 with the OutBack ease overshoots full size slightly before
            // settling at 1.
            _innerView.transform.localScale = Vector3.one * 0.2f;
            StartShow();
            isHide = false;
            _innerView.transform.DOScale(Vector3.one, 0.4f)
                .SetDelay(0)
                .SetTarget(this)
                .SetEase(Ease.OutBack)
                .OnComplete(ShowTweenerOnFinished);
        }

        private void StartShow()
        {
            if (CalveVel.Helpers.Singleton.Singleton<PopupAnimatedController>.Exist)
                CalveVel.Helpers.Singleton.Singleton<PopupAnimatedController>.Instance.ShowDarkBack(this);
        }

        private void EndShow()
        {
            if (CalveVel.Helpers.Singleton.Singleton<PopupAnimatedController>.Exist)
                CalveVel.Helpers.Singleton.Singleton<PopupAnimatedController>.Instance.HideDarkBack(this);
        }

        /// <summary>
        /// Runs only when the grow tween completes, and this is the only place the auto-hide wait
        /// is started.
        /// </summary>
        private void ShowTweenerOnFinished()
        {
            base.Show();
            StartCoroutine(Waiting());
        }

        private IEnumerator Waiting()
        {
            yield return new WaitForSeconds(2);
            Hide();
        }

        public override void Hide()
        {
            isHide = true;
            EndShow();
            // Resetting to full scale first means a hide after a skipped, half-finished grow still
            // shrinks from 1 to 0 over the full 0.2 seconds.
            _innerView.transform.localScale = Vector3.one;
            _innerView.transform.DOScale(Vector3.zero, 0.2f)
                .SetTarget(this)
                .SetEase(Ease.InBack)
                .OnComplete(HideTweenerOnFinished);
        }
        
        private void HideTweenerOnFinished()
        {
            // Cleared so a later Show and Skip behave normally; AnimPopup also clears it when
            // showing again.
            isHide = false;
            NGUITools.SetActive(_innerView, false);
            base.Hide();
        }
    }
}
