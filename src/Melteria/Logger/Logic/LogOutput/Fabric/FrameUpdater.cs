using System;
using UnityEngine;

namespace Melteria.Logger.Logic.LogOutput.Fabric
{
    /// <summary>
    /// Survives scene loads and calls a callback every frame for log outputs.
    /// </summary>
    public class FrameUpdater : MonoBehaviour
    {
        private Action _onUpdateFrame;

        public static FrameUpdater Create(Action onUpdateFrame)
        {
            GameObject behaviourObj = new GameObject("FrameUpdater");
            var behaviour = behaviourObj.AddComponent<FrameUpdater>();
            behaviour.SetUpdateCallback(onUpdateFrame);
            DontDestroyOnLoad(behaviourObj);
            return behaviour;
        }
        
        private void SetUpdateCallback(Action onUpdateFrame)
        {
            _onUpdateFrame = onUpdateFrame;
        }

        private void Update()
        {
            // Equals(null) also catches a destroyed Unity object target, whose overloaded equality
            // reports null. A static callback has a null Target and is always invoked.
            if (_onUpdateFrame != null && (_onUpdateFrame.Target == null || !_onUpdateFrame.Target.Equals(null)))
            {
                _onUpdateFrame.Invoke();
            }
        }
    }
}
