/*
 * Provides the shared lifecycle for a single in-game tutorial. It holds the UI view and the
 * tutorial event channel passed to Initialize, tracks whether the tutorial is running, and decides
 * whether it may start from its completion state plus a subclass start condition. By default,
 * completion is stored as a key in the current profile's Tutorial collection. Setting completion
 * reports a ChangeStateGameTutorial event and then stops the tutorial if it was running.
 * Initialize must run before anything reports state, because OnChangeState uses the event manager
 * that Initialize stores.
 */
using System;
using BubbleBirds5.Controller;
using BubbleBirds5.Events;
using BubbleBirds5.Logger;
using UnityEngine;
using Melteria.Logger.Logic.LogProvider;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Game.Tutorial
{
    public abstract class GameTutorialBase : IGameTutorial
    {
        protected EventsManager<TutorialEventBase> _eventManager = null;
        private IGameTutorialUI _uiTutorial = null;

        private bool _isStarted = false;
        private bool _isShow = false;

        private CustomLogProvider _logger;

        public GameTutorialBase()
        {
            _logger = BubbleBirds5.Logger.LoggerController.Instance.Logger;	
        }

        public bool IsStarted
        {
            get { return _isStarted;}
            protected set
            {
                if (_isStarted != value)
                {
                    _isStarted = value;
                }
            }
        }
        
        protected IGameTutorialUI TutorialUI => _uiTutorial;

        protected string KeyForSave 
        {
            // Profile key; for example, IdTutorial "AimOnLevel" gives "GameTutorial_AimOnLevel".
            get { return string.Format("GameTutorial_{0}", IdTutorial);} 
        }

        public virtual bool IsCanStart
        {
            get
            {
                // A tutorial that is already complete never starts again, whatever its start
                // condition says.
                return !IsComplete && IsMeetsConditionsStart;
            }
        } 

        public abstract string IdTutorial { get; }
        public abstract string PathForLoadUI { get; }

        public virtual bool IsComplete
        {
            get
            {
                _logger.LogFormat(this,"Tutorial {0} IsComplete = {1}",IdTutorial, ProfileController.Instance.Current.Tutorial.Contains(KeyForSave));
                return BubbleBirds5.Controller.ProfileController.Instance.Current.Tutorial.Contains(KeyForSave);	
            }
            // Only true has an effect; false leaves the profile entry in place, so completion
            // cannot be undone here. The key is added before OnChangeState, so listeners already
            // read IsComplete as true.
            protected set
            {
                if (value)
                {
                    _logger.LogFormat(this,"Tutorial {0} IsComplete = true",IdTutorial);
                    BubbleBirds5.Controller.ProfileController.Instance.Current.Tutorial.AddStrip(KeyForSave);
                    OnChangeState();
                }
            }
        }

        public virtual bool IsMeetsConditionsStart => true;

        /// <summary>
        /// False whenever no UI was loaded for this tutorial.
        /// </summary>
        public bool IsShow => _uiTutorial != null && _uiTutorial.IsShowTutorial;

        public virtual void Initialize(EventsManager<TutorialEventBase> eventManager, IGameTutorialUI _ui)
        {
            _uiTutorial = _ui;
            _eventManager = eventManager;
            if (_uiTutorial != null)
            {
                // OnCompleteTutorial is passed to the UI as its completion callback, so a UI that
                // calls back with true marks this tutorial complete.
                _uiTutorial.Initialize(IdTutorial, OnCompleteTutorial);
            }
        }

        public virtual void Destroy()
        {
            OnDeActiveTutorial();
        }

        public void Start()
        {
            _logger.LogFormat(this,"Tutorial {0} start, IsStarted = {1}",IdTutorial, IsStarted);
            // Calls made while the tutorial is running are ignored, so subscriptions made in
            // OnActiveTutorial happen once per run.
            if (!IsStarted)
            {
                OnActiveTutorial();
            }
        }

        public virtual void Reset()
        {
            // Rebinds the UI to this tutorial and hides it, then stops the tutorial; IsComplete is
            // not touched here.
            if (_uiTutorial != null)
            {
                _uiTutorial.Initialize(IdTutorial, OnCompleteTutorial);
                _uiTutorial.HideTutorial();
            }
            OnDeActiveTutorial();
        }

        protected void OnChangeState()
        {
            _logger.LogFormat(this,"Tutorial {0} OnChangeState IsComplete = {1}",IdTutorial, IsComplete);
            // The controller's listener may start the next tutorial during this call, before this
            // one is deactivated below.
            _eventManager.Report(this, new ChangeStateGameTutorial {IdTutorial = IdTutorial });

            // Only a running tutorial is stopped, so completion reported while idle does not
            // trigger OnDeActiveTutorial.
            if (IsComplete && IsStarted)
            {
                OnDeActiveTutorial();
            }
        }

        protected void ShowTutorial()
        {
            if (_uiTutorial == null)
            {
                return;
            }
            // This hook runs on every call, even when the UI is already visible; only the UI's own
            // Show is guarded.
            OnShowTutorial();
            if (!_uiTutorial.IsShowTutorial)
            {
                _uiTutorial.ShowTutorial();
            }
        }

        protected virtual void OnShowTutorial()
        {
            
        }

        protected virtual void OnCompleteTutorial(bool val)
        {
            IsComplete = val;
        }

        protected virtual void OnActiveTutorial()
        {
            IsStarted = true;
        }

        protected virtual void OnDeActiveTutorial()
        {
            _logger.LogFormat(this,"Tutorial {0} OnChangeState OnDeActiveTutorial",IdTutorial);
            IsStarted = false;
        }

        /// <summary>
        /// Only forwards to the UI; the tutorial's own state is left as it is.
        /// </summary>
        public virtual void ResetForTest()
        {
            if (_uiTutorial != null)
            {
                _uiTutorial.ResetForTest();
            }
        }
    }
}
