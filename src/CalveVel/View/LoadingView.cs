/*
 * Defines the loading-screen contract and a base NGUI view that implements it. Show and Hide
 * toggle the GameObject and the Showed flag, and CurrentAction mirrors the text of the action
 * label. Helper methods swap between the percent display and the action labels. A static
 * first-loading flag, shared by every instance, suppresses the percent display.
 */
using UnityEngine;
using CalveVel.Helpers.Singleton;
using Melteria.Logger.Logic.LogProvider;
using I2.Loc;
using BubbleBirds5.Logger;

namespace CalveVel.View
{
    public interface ILoadingView
    {
        string CurrentAction { get; set; }
        void Show();
        void Show( bool showPhrases = true );
        void Show( LoadingInfoModel info, bool showPhrases = true );
        void Hide();
    }

    public class LoadingViewBase : MonoBehaviour, ILoadingView
    {
        [SerializeField]
        protected UILabel _currentActionLabel;
        [SerializeField]
        protected UILabel _labelIndicatorLoading;
        [SerializeField]
        protected UILabel _percentLabel;
        [SerializeField]
        protected GameObject _percentRoot;

        protected bool _showPhrases;
        private bool _enableLog;
        private CustomLogProvider _logger;

        /// <summary>
        /// This field is static, so its value is shared by every loading view.
        /// </summary>
        protected static bool _isFirstLoading = true;

        /// <summary>
        /// Reads return an empty string, and writes are ignored, when no action label is assigned.
        /// </summary>
        public string CurrentAction
        {
            get
            {
                return _currentActionLabel != null ? _currentActionLabel.text : string.Empty;
            }
            set
            {
                if ( _currentActionLabel != null )
                {
                    _currentActionLabel.text = value;
                }
            }
        }

        public bool Showed { get; set; }

        /// <summary>
        /// Sets the default localized "CommonView/Loading" text before any Show call changes it.
        /// </summary>
        void Awake()
        {
            _logger = PermanentSingleton<LoggerController>.Instance.Logger;
            CurrentAction = ScriptLocalization.Get( "CommonView/Loading" );
        }

        public void ShowPhrases( bool show )
        {
            _showPhrases = show;
        }

        public virtual void Init() { }

        public virtual void Show()
        {
            Show( true );
        }

        public virtual void Show( bool showPhrases = true )
        {
            NGUITools.SetActive( this.gameObject, true );
            Showed = true;
            _showPhrases = showPhrases;
        }

        /// <summary>
        /// The info model is not used here; only the phrases flag is passed on.
        /// </summary>
        public virtual void Show( LoadingInfoModel info, bool showPhrases = true )
        {
            Show( showPhrases );
        }

        public virtual void Hide()
        {
            NGUITools.SetActive( this.gameObject, false );
            Showed = false;
        }

        /// <summary>
        /// The percent display and the action labels are mutually exclusive, so showing one hides
        /// the other. While _isFirstLoading is true, a request to show the percent display is
        /// turned into false, and the action labels appear instead.
        /// </summary>
        public void ShowPercentRoot( bool show )
        {
            if ( _isFirstLoading )
            {
                show = false;
            }

            _percentRoot.SetActive( show );
            _currentActionLabel.gameObject.SetActive( !show );
            _labelIndicatorLoading.gameObject.SetActive( !show );
        }

        public void ShowActionLabel( bool show )
        {
            _currentActionLabel.gameObject.SetActive( show );
            _labelIndicatorLoading.gameObject.SetActive( show );
        }

        public void UpdatePercent( string value )
        {
            _percentLabel.text = value;
        }
    }
}
