/*
 * Base tutorial window built on BaseWindow. It remembers the tutorial id and completion callback
 * given by Initialize, shows itself only once while tracking its visibility, and on completion
 * hides itself before calling back. Showing logs tutorial step 0 to analytics together with the
 * current level number.
 */
using Assets.Scripts.View.Window;
using UnityEngine;
using System;

namespace BubbleBirds5.Game.Tutorial
{
    
    public class GameTutorialWindowBase : BaseWindow<GameTutorialWindowBase.ParamShow>, IGameTutorialUI
    {
        private bool _isShowTutorial = false;
        private Action<bool> _onComplete = null;
        private ParamShow _defaultParam = new ParamShow();
        private string _idTutorial = string.Empty;

        public bool IsShowTutorial
        {
            get
            {
                return _isShowTutorial;
            }
            protected set
            {
                if (_isShowTutorial != value)
                {
                    _isShowTutorial = value;

                }
            }
        }

        /// <summary>
        /// Subclasses override this to supply their own show parameters; both Initialize and
        /// ShowTutorial read it.
        /// </summary>
        protected virtual ParamShow ParamShowWindow => _defaultParam;

        public virtual void ResetForTest()
        {
        }

        public virtual void HideTutorial()
        {
            // Passes the current visibility flag to Hide before clearing it.
            Hide(IsShowTutorial);
            IsShowTutorial = false;
        }

        public virtual void Initialize(string idTutorial, Action<bool> onComplete)
        {
            _idTutorial = idTutorial;
            _onComplete = onComplete;
            Parameters = ParamShowWindow;
        }

        public virtual void ShowTutorial()
        {
            if (!IsShowTutorial)
            {
                IsShowTutorial = true;
                LogStepTutorialAnalytics(0);
                Show(ParamShowWindow);
            }
        }

        protected void CompleteTutorial(bool val)
        {
            // Hides before invoking the callback, so any subclass cleanup in HideTutorial has
            // already run when the tutorial logic learns of completion. Without Initialize the
            // callback is null and nothing is reported.
            HideTutorial();
            _onComplete?.Invoke(val);
        }

        protected void LogStepTutorialAnalytics(int stepTutorial)
        {
            CalveVel.Helpers.Singleton.PermanentSingleton<global::Controller.AnalyticsController>.Instance.LogTutorial(stepTutorial, _idTutorial, CalveVel.Helpers.Singleton.PermanentSingleton<BubbleBirds5.Controller.LevelController>.Instance.CurrentLevel.LevelNumber);
        }

        

        public class ParamShow : DefaultWindowParam
        {
            
        }
    }
}
