using System;

namespace Assets.Scripts.TutorialSystem.Base
{
    /// <summary>
    /// Base EventListener bricks of tutorial
    /// </summary>
    public abstract class BaseEventListener
    {
        public string Name;

        /// <summary>
        /// Is this event happened
        /// </summary>
        public bool IsEventHappened { get; protected set; }

        /// <summary>
        /// Event handler to check event happen
        /// </summary>
        public event Action<BaseEventListener> OnEventHappened;

        #region Abstract methods

        /// <summary>
        /// Subscribe this listener to target event invoker by event handler
        /// </summary>
        public abstract void Subscribe();

        /// <summary>
        /// Unsubscribe this listener from target event invoker
        /// </summary>
        public abstract void Unsubscribe();

        #endregion

        #region Ctor

        protected BaseEventListener()
        {
            IsEventHappened = false;
        }

        #endregion

        #region ToString

        public override string ToString()
        {
            var str = string.Format("[{0}] Name: {1}", GetType().Name, Name);
            return str;
        }

        #endregion

        #region RaiseEvent

        /// <summary>
        /// Sets IsEventHappened before notifying, so handlers read the updated flag; repeat calls
        /// raise the event again.
        /// </summary>
        protected virtual void RaiseEvent()
        {
            IsEventHappened = true;

            if(OnEventHappened != null)
            {
                OnEventHappened(this);
            }
        }

        #endregion
    }
}
