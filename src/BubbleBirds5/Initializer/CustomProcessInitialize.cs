/*
 * Adapts a delegate into an initialization item. The first Initialize hands the completion
 * callback and the stored data to the delegate, which must call back itself; the delegate is then
 * dropped, so later calls complete at once.
 */
using System;

namespace BubbleBirds5.Initializer
{
    public class CustomProcessInitialize : IInitializeItem
    {
        private Action<Action, object> _runProcess;
        private object _data;

        public CustomProcessInitialize(Action<Action, object> runProcess, object data)
        {
            _data = data;
            _runProcess = runProcess;
        }

        #region IInitializeItem implementation
        public void Initialize(Action onComplete)
        {
            if(_runProcess != null)
            {
                _runProcess(onComplete, _data);
                _runProcess = null;
            }
            else if(onComplete != null)
            {
                onComplete();
            }
        }

        public void Destroy()
        {
        }
        #endregion
    }
}
