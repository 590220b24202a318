using DG.Tweening;
using Fabric.Crashlytics;

namespace Assets.Scripts.View.Window
{
    using UnityEngine;
    using global::CalveVel.Helpers.Singleton;
    using global::CalveVel.View.Popups;
    using BubbleBirds5.Queue;
    using TriggerSystems.EventMessage;

    /// <summary>
    /// Default window UI.
    /// </summary>
    [RequireComponent(typeof(UIPanel))]
    public class BaseWindow<TParam> : MonoBehaviour, IBaseWindow where TParam : DefaultWindowParam
    {
        private TParam curData;
        private bool _isShow;
        private bool _isQueued;
        private UIPanel _Panel;
        private AnimatedAlpha _animAlphaPanel;
        protected bool showDarkBack = false;
        protected WindowType WindowType;

        #region Public

        /// <summary>
        /// Gets the UIpanel.
        /// </summary>
        /// <value>The panel.</value>
        public UIPanel Panel
        {
            get
            {
                if (_Panel == null)
                {
                    _Panel = GetComponent<UIPanel>();
                }

                return _Panel;
            }
        }

        /// <summary>
        /// If true window is show.
        /// </summary>
        public bool IsShow
        {
            get { return _isShow; }
        }

        public TParam Parameters
        {
            get
            {
                return curData;
            }
            protected set
            {
                curData = value;
            }
        }
        #endregion

        #region Init

        /// <summary>
        /// Calls only one time at game startup.
        /// </summary>
        public virtual void OnInit()
        {
        }

        #endregion

        #region Show/Hide

        /// <summary>
        /// Show window withe default param (with animation alpha, without other param).
        /// </summary>
        public void Show()
        {
            curData = null;
            Show(curData);
        }

        /// <summary>
        /// Show window with speccial param.
        /// </summary>
        /// <param name="data">Data param show window.</param>
        public void Show(DefaultWindowParam data)
        {
            InitAlphaComponent();
            // A hide fade still running is finished first, with the parameters it was hidden
            // with, so its DeactiveWindow cannot turn off the window shown now.
            if (!IsShow)
            {
                DOTween.Kill(this, true);
            }
            // A parameter of another DefaultWindowParam subtype becomes null here, and the window
            // then shows without the fade.
            curData = data as TParam;

            // Cancels a deactivation scheduled by name; the string has to match the method name.
            CancelInvoke("DeactiveWindow");

            // A repeated Show on a visible window only cancels a pending deactivation and replaces
            // the parameters; no fade or queue entry is repeated.
            if (IsShow)
            {
                return;
            }

            _isShow = true;

            //функции и действия, выполняемые до показа окна - подложка, другое окно позади
            if (data == null || data.showOrder == -1000)
            {
                OnShowWindow(curData);
            }
            else
            {
                // The queue key is the runtime type name, so two instances of one window type
                // share a key; DeactiveWindow completes the entry under the same key.
                _isQueued = true;
                PermanentSingleton<ShowQueueController>.Instance.RegisterItem(GetType().ToString(), dataQueue => OnShowWindow(curData), data.showOrder);
            }

            // Visible is posted at once, even if the queue delays the actual show.
            EventNotificationSystem.EventNotificationSystem.Global.Post(this, new WindowVisabilityMessage(WindowType, WindowVisabilityState.Visible));
        }

        /// <summary>
        /// Hide this window.
        /// </summary>
        public void Hide()
        {
            // With no parameters, Hide() skips the fade, because hideWithAnim is only read from a
            // non-null object.
            Hide(Parameters != null && Parameters.hideWithAnim);
        }
        /// <summary>
        /// Hide this window.
        /// </summary>
        /// <param name="withAlpha">use hide with alpha animation </param>
        public void Hide(bool withAlpha = false)
        {
            _isShow = false;


            //функции и действия, выполняемые до скрытия окна - подложка, другие окна
            OnBeforeHide();

            // Clears the popup key written in OnShowWindow.
            Crashlytics.SetKeyValue("ShowPopup", string.Empty);

            if (withAlpha)
            {
                // Kills any running fade for this window first so a half-finished show fade cannot
                // fight the hide fade.
                DOTween.Kill(this, false);
                DOTween.To(() => { return _animAlphaPanel.alpha; }, x => _animAlphaPanel.alpha = x, 0, 0.15f).SetTarget(this).OnComplete((() =>
                    {
                        DeactiveWindow();
                    }));
            }
            else
            {
                // With isCustomAnim and no fade, the window stays active; the subclass must call
                // DeactiveWindow itself.
                if (Parameters == null || !Parameters.isCustomAnim)
                {
                    DeactiveWindow();
                }
            }
        }

        private void OnShowWindow(TParam data)
        {
            Crashlytics.SetKeyValue("ShowPopup", GetType().ToString());
            OnPreShowWindow(data);
            // Alpha is zeroed before activation so the panel never flashes at full opacity for one
            // frame.
            _animAlphaPanel.alpha = 0;
            NGUITools.SetActive(gameObject, true);
            if (curData != null && curData.showWithAnim)
            {
                DOTween.Kill(this, false);
                DOTween.To(() => { return _animAlphaPanel.alpha; }, x => _animAlphaPanel.alpha = x, 1, 0.3f).SetTarget(this).OnComplete((() =>
                    {
                        OnAfterShowWindow(data);
                    }));
            }
            else
            {
                _animAlphaPanel.alpha = 1;
                OnAfterShowWindow(data);
            }
        }

        private void InitAlphaComponent()
        {
            if (_animAlphaPanel == null)
            {
                _animAlphaPanel = GetComponent<AnimatedAlpha>();

                if (_animAlphaPanel == null)
                {
                    _animAlphaPanel = gameObject.AddComponent<AnimatedAlpha>();
                }
            }
        }

        protected void DeactiveWindow()
        {
            // Only windows that entered the queue report completion, which lets the next queued
            // popup show.
            if (_isQueued)
            {
                _isQueued = false;
                PermanentSingleton<ShowQueueController>.Instance.CompletedItem(GetType().ToString());
            }

            EventNotificationSystem.EventNotificationSystem.Global.Post(this, new WindowVisabilityMessage(WindowType, WindowVisabilityState.Invisible));

            // Invisible is posted before the object is deactivated and before OnAfterHide runs.
            NGUITools.SetActive(gameObject, false);
            OnAfterHide();
        }

        protected virtual void OnDestroyWindow()
        {

        }

        #endregion

        #region Virtual

        /// <summary>
        /// Функция, вызываемая до показа окна. Должна быть реализована для показа подложки, выбора другого окна, которое должно быть позади на экран
        /// </summary>
        /// <param name="data"> дата, передаваемая окну. Например: подложка видна/не видна, показывать/несоказывать окно позади </param>
        protected virtual void OnPreShowWindow(TParam data)
        {
            // Dark back and hiding the previous popup are skipped entirely when no
            // PopupAnimatedController exists.
            if (PopupAnimatedController.Exist)
            {
                if (showDarkBack)
                {
                    PopupAnimatedController.Instance.ShowDarkBack(GetType().ToString());
                }
                if (data != null && data.needHidePreviewWindow)
                {
                    PopupAnimatedController.Instance.Hide();
                }
            }
        }

        /// <summary>
        /// Функция, вызываемая при показе окна. 
        /// </summary>
        protected virtual void OnAfterShowWindow(TParam data)
        {
        }

        /// <summary>
        /// Функция, вызываемая до скрытия окна. 
        /// </summary>
        protected virtual void OnBeforeHide()
        {
            if (showDarkBack && PopupAnimatedController.Exist)
            {
                PopupAnimatedController.Instance.HideDarkBack(GetType().ToString());
            }
        }

        /// <summary>
        /// Функция, вызываемая при закрытии окна. 
        /// </summary>
        protected virtual void OnAfterHide()
        {
        }

        #endregion

        #region IBaseWindow Members

        void IBaseWindow.OnDestroy()
        {
            OnDestroyWindow();
        }

        #endregion
    }
}
