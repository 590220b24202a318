/*
 * Shows the level-complete window when GameEventManager raises LevelCompleteAction and runs its
 * win sequence. The window is shown without the base alpha fade, and AnimShow then plays the clip
 * named GameWinHide at zero panel alpha, starts fireworks a frame later and tweens the background
 * to the dark colour. Later, Hide(Action) starts AnimHideCoroutine, which plays GameWinShow,
 * waits, sends the boy and dog off screen, fades the background to white and hides the window. A
 * tap on the background hides the window at once. A callback given to Hide(Action) runs from
 * OnAfterHide after deactivation.
 */
using System;
using Assets.Scripts.View.Window;
using BubbleBirds5.Game;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Common;
using DG.Tweening;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.View.Win
{
    using System.Collections;
    using UnityEngine;

    public class WinGameWindow : BaseWindow<WinGameWindow.ShowParameters>
    {
        /// <summary>
        /// Seconds AnimHideCoroutine waits after starting GameWinShow before the exit tweens and
        /// Hide.
        /// </summary>
        [SerializeField]
        private float _delayHide = 3f;
        [SerializeField]
        private float _speedAnimDark = 0.5f;
        [SerializeField]
        private float _speedAnimHide = 0.3f;
        [SerializeField]
        private AnimatedColor _backgroundLevel;
        [SerializeField]
        private UIEventTrigger _backgroundEvent;
        [SerializeField]
        private Color _colorDarkBackground;
        [SerializeField]
        private UnityEngine.Animation _anim;
        [SerializeField]
        private ParticleSystem _fxFirework;
        [SerializeField]
        private Transform _boyObj;
        [SerializeField]
        private Transform _dogObj;

        bool _isCanClosed;

        #region Base Methods

        public override void OnInit()
        {
            base.OnInit();

            Singleton<GameEventManager>.Instance.LevelCompleteAction += OnNeedShow;
            _backgroundEvent.onClick.Add(new EventDelegate(OnClickBack));
            GEvents.AddListener<ChangeShowLoading>(OnShowLoading);
        }

        protected override void OnDestroyWindow()
        {
            GEvents.RemoveListener<ChangeShowLoading>(OnShowLoading);
        }

        /// <summary>
        /// When shown, the callback is stored on Parameters, created if Show had none, so
        /// OnAfterHide runs it after DeactiveWindow. When not shown it runs at once, so the caller
        /// gets it either way.
        /// </summary>
        public void Hide(Action onComplete)
        {
            if (IsShow)
            {
                if (Parameters == null)
                {
                    Parameters = new ShowParameters();
                }
                Parameters.onCompleteShow = onComplete;

                AnimHide();
            }
            else
            {
                if (onComplete != null)
                {
                    onComplete();
                }
            }
        }

        protected override void OnPreShowWindow(ShowParameters data)
        {
            base.OnPreShowWindow(data);
        }

        protected override void OnBeforeHide()
        {
            base.OnBeforeHide();

            // Stop(true) also stops child particle systems.
            _fxFirework.Stop(true);
        }

        protected override void OnAfterHide()
        {
            base.OnAfterHide();

            // Parameters still holds the ShowParameters from the last Show, so a callback set by
            // Hide(Action) fires here, after the object has been deactivated.
            if (Parameters != null && Parameters.onCompleteShow != null)
            {
                Parameters.onCompleteShow();
            }
        }

        private void OnShowLoading(ChangeShowLoading data)
        {
            // Resets the background colour and character positions that the win sequence changes,
            // each time loading is shown.
            if (data.isShow)
            {
                _backgroundLevel.color = Color.white;
                _boyObj.localPosition = Vector3.zero;
                _dogObj.localPosition = Vector3.zero;
            }
        }

        #endregion

        #region Show - Hide logic

        /// <summary>
        /// запуск показа
        /// </summary>
        void OnNeedShow()
        {
            // With showWithAnim false, OnShowWindow sets the alpha straight to 1 instead of
            // tweening it. showOrder stays -1000, so the window is not queued and is activated
            // inside Show.
            ShowParameters param = new ShowParameters();
            param.showWithAnim = false;
            Show(param);

            // Started after Show, because Show has already activated the object, which Unity
            // requires for StartCoroutine.
            StartCoroutine(AnimShow());
        }

        /// <summary>
        /// процесс показа
        /// </summary>
        IEnumerator AnimShow()
        {
            _isCanClosed = false;
            StopCoroutine("AnimHideCoroutine");

            // This is the NGUI panel alpha, separate from the AnimatedAlpha that Show set to 1.
            Panel.alpha = 0;

            _anim.Play("GameWinHide");

            yield return null;
            _fxFirework.Play(true);

            // start anim
            DOTween.Kill(gameObject, false);
            // The tween targets gameObject, not this, so DOTween.Kill(gameObject) in AnimHide and
            // OnClickBack stops it without touching BaseWindow's alpha tweens, which are keyed on
            // this.
            DOTween.To(() => _backgroundLevel.color, x => _backgroundLevel.color = x, _colorDarkBackground, _speedAnimDark).SetTarget(gameObject);
        }

        /// <summary>
        /// запуск скрытия
        /// </summary>
        void AnimHide()
        {
            StopCoroutine("AnimShow");

            DOTween.Kill(gameObject, false);
            StartCoroutine(AnimHideCoroutine());
        }

        void OnClickBack()
        {
            StopCoroutine("AnimHideCoroutine");
            StopCoroutine("AnimShow");
            DOTween.Kill(gameObject, false);

            // Uses Parameters.hideWithAnim, true by default, so the window fades over 0.15 s
            // before DeactiveWindow.
            Hide();
        }

        /// <summary>
        /// процесс скрытия
        /// </summary>
        IEnumerator AnimHideCoroutine()
        {
            _isCanClosed = true;

            Panel.alpha = 1;

            _anim.Play("GameWinShow");

            yield return new WaitForSeconds(_delayHide);

            // After _delayHide (3 s by default) the boy and dog move toward world x -1000 and 1000
            // over 0.5 s while the background fades to white. Hide is called without waiting for
            // these tweens.
            _boyObj.DOMoveX(-1000f, 0.5f);
            _dogObj.DOMoveX(1000f, 0.5f);
            DOTween.To(() => _backgroundLevel.color, x => _backgroundLevel.color = x, Color.white, _speedAnimHide).SetTarget(gameObject);

            Hide();
        }

        #endregion

        #region ShowParams

        public class ShowParameters : DefaultWindowParam
        {
            /// <summary>
            /// Run by OnAfterHide when the window finishes hiding, despite the name.
            /// </summary>
            public Action onCompleteShow;
        }

        #endregion
    }
}
