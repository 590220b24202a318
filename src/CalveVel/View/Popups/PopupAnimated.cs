/*
 * Base for NGUI popups that hand their open and close animation to PopupAnimatedController when
 * that singleton exists. Show registers the popup with the controller, runs base.Show and plays an
 * open sound. Hide only asks the controller to hide, and the actual deactivation lives in
 * AfterHide. The Before and After hooks toggle the dark background, nudge child scroll views and
 * report each lifecycle stage through GEvents, reusing one ChangeStateWindow object.
 */
using BubbleBirds5.Game;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Common;
using BubbleBirds5.Settings;
using CalveVel.Helpers.Singleton;

namespace CalveVel.View.Popups
{
    /// <summary>
    /// Provide a Show and Hide function to add animation while showing and hiding this item
    /// </summary>
    public class PopupAnimated : PopupBase
    {
        UIScrollView[] childScrolls;
        private UIPanel _panel;
        /// <summary>
        /// Force since orientation of device has changed
        /// </summary>
        public void RefreshUI()
        {
            // The UIPanel is looked up once and cached; without one, the call does nothing.
            if ( _panel == null )
                _panel = GetComponent<UIPanel>();

            if (_panel != null)
                _panel.ResetAndUpdateAnchors();
        }

        /// <summary>
        /// BeforeHide(bool) sets this to false to keep the dark background on for one hide, and
        /// AfterHide resets it to true.
        /// </summary>
        bool needHideDarkBackground = true;

        /// <summary>
        /// Effect played each time the popup opens; a popup may pick its own in Awake.
        /// </summary>
        protected BubbleBirds5.Controller.AudioManager.ClipType _audioClipOpen = BubbleBirds5.Controller.AudioManager.ClipType.PopupOpen;

        protected void SetAudioClipOpen(BubbleBirds5.Controller.AudioManager.ClipType clip)
        {
            _audioClipOpen = clip;
        }

        /// <summary>
        /// Need this to fix a strange movements of UIPanelScrolling.
        /// Logic is looking simple: force to change some values to UIScrollingView
        /// </summary>
        private void RefershChildScroll()
        {
            // Scroll views, inactive ones included, are gathered on the first call only, so
            // children added later are not picked up.
            if ( childScrolls == null )
                childScrolls = GetComponentsInChildren<UIScrollView>( true );

            if ( childScrolls != null )
                for ( var i = 0; i < childScrolls.Length; i++ )
                {
                    var scroll = childScrolls[i];
                    scroll.restrictWithinPanel = true;
                    // Moves the bar by 0.0001 away from its current edge, so a value of 0 becomes
                    // 0.0001 and a value of 1 becomes 0.9999.
                    if(scroll.verticalScrollBar!=null)
                      scroll.verticalScrollBar.value += scroll.verticalScrollBar.value > 0f ? -0.0001f : 0.0001f;
                }
        }

        /// <summary>
        /// Replace this object with current animation
        /// </summary>
        public override void Show()
        {
            // The controller is told before base.Show runs, and the sound plays only once the
            // AudioManager is initialized.
            if(Singleton<PopupAnimatedController>.Exist)
                Singleton<PopupAnimatedController>.Instance.Show( this );

            base.Show();

            if(PermanentSingleton<BubbleBirds5.Controller.AudioManager>.IsInitied())
                PermanentSingleton<BubbleBirds5.Controller.AudioManager>.Instance.PlayEffect(_audioClipOpen, 1f, 1f, -1);
        }
      
        public virtual void CustomHide()
        {
            
        }
        public override void Hide()
        {
            // With no controller present, this call has no effect here; the deactivation itself
            // lives in AfterHide.
            if(Singleton<PopupAnimatedController>.Exist)
                            Singleton<PopupAnimatedController>.Instance.Hide();
        }

        public void HideImmediately()
        {
            // Runs the hide hook at once. When animation is enabled and a controller exists, it
            // also tells the controller that the hide is finished.
            BeforeHide();

            if(isNeedAnimataion && Singleton<PopupAnimatedController>.Exist)
                Singleton<PopupAnimatedController>.Instance.OnHideComplete();
        }
        public override void OnBackButtonClicked()
        {
            // Back presses are ignored while the UI is blocked.
            if ( !GameplaySettings.Common.IsBlockedUI )
                Hide();
        }

        #region IWindoInterface implementation

        public virtual void BeforeShow()
        {
            GameEventManager.ReportActiveDarkBackground( true );
            RefershChildScroll();
            // The same eventStateWindow instance is changed and reported for every stage, so its
            // fields reflect only the latest stage reported.
            eventStateWindow.typeWindow = GetType();
            eventStateWindow.state = StateWindow.BeforeShow;
            GEvents.Report( eventStateWindow );
        }

        public virtual void AfterShow()
        {
            GameEventManager.ReportActiveDarkBackground( true );
            RefershChildScroll();
            eventStateWindow.typeWindow = GetType();
            eventStateWindow.state = StateWindow.AfterShow;
            GEvents.Report( eventStateWindow );
        }
        

        public void BeforeHide( bool needHideDarkBack )
        {
            // Passing false keeps the dark background visible through this hide.
            needHideDarkBackground = needHideDarkBack;
            BeforeHide();
            eventStateWindow.typeWindow = GetType();
            eventStateWindow.state = StateWindow.BeforeHide;
            GEvents.Report( eventStateWindow );
        }

        public virtual void BeforeHide()
        {
            if ( needHideDarkBackground )
                GameEventManager.ReportActiveDarkBackground( false );
            eventStateWindow.typeWindow = GetType();
            eventStateWindow.state = StateWindow.BeforeHide;
            GEvents.Report( eventStateWindow );
        }

        public virtual void AfterHide()
        {
            // The flag is reset here, so the next hide turns the dark background off again unless
            // told otherwise.
            needHideDarkBackground = true;
            base.Hide();
            NGUITools.SetActive( this.gameObject, false );
            
            eventStateWindow.typeWindow = GetType();
            eventStateWindow.state = StateWindow.AfterHide;
            GEvents.Report( eventStateWindow );
        }
        #endregion

        ChangeStateWindow eventStateWindow = new ChangeStateWindow();
    }
}
