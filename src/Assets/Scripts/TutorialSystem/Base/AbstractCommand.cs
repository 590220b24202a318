/*
 * Base for one tutorial command step. Subclasses implement Execute and receive a command provider
 * through Initialize. EndCommand finishes a command by marking it complete and raising
 * OnCommandCompleteEvent with the command itself.
 */
using System;
using Assets.Scripts.TutorialSystem.View;

namespace Assets.Scripts.TutorialSystem.Base
{
    public abstract class AbstractCommand
    {
        public string Name;

        protected bool IsComplete;
        protected ITutorialCommandProvider TutorialCommandProvider;
        protected bool LogEnable;

        public event Action<AbstractCommand> OnCommandCompleteEvent;

        public abstract void Execute();

        #region Ctor

        protected AbstractCommand()
        {
            IsComplete = false;
        }

        #endregion

        #region Public methods

        public virtual void Initialize(ITutorialCommandProvider commandProvider)
        {
            TutorialCommandProvider = commandProvider;
        }

        #endregion

        #region ToString()

        public override string ToString()
        {
            var str = string.Format("[{0}] Name: {1}", GetType().Name, Name);
            return str;
        }

        #endregion
        
        #region Protected methods

        protected virtual void EndCommand()
        {
            // IsComplete is set before listeners run, so a handler already sees the command as
            // finished.
            IsComplete = true;

            if (OnCommandCompleteEvent != null)
            {
                OnCommandCompleteEvent(this);
            }
        }

        #endregion
    }
}
