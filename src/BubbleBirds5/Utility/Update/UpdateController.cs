/*
 * Relays Unity's per-frame Update and LateUpdate calls to registered listeners, so plain objects
 * can receive frame ticks through one persistent singleton.
 */
using System.Collections.Generic;
using UnityEngine;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Utility.Update
{
    public class UpdateController : PermanentSingleton<UpdateController>
    {
        List<IUpdateListner> _listners = new List<IUpdateListner>();

        /// <summary>
        /// A duplicate registration is ignored, so a listener is called at most once per frame
        /// phase.
        /// </summary>
        public void AddListner(IUpdateListner listner)
        {
            if (!_listners.Contains(listner))
            {
                _listners.Add(listner);
            }
        }
        
        public void RemoveListner(IUpdateListner listner)
        {
            if (_listners.Contains(listner))
            {
                _listners.Remove(listner);
            }
        }

        private void Update()
        {
            // Listeners are called in registration order.
            foreach (var l in _listners)
            {
                l.OnUpdate();
            }
        }
        
        private void LateUpdate()
        {
            foreach (var l in _listners)
            {
                l.OnLateUpdate();
            }
        }
    }
}
