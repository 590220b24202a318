/*
 * Keeps one cached instance per concrete type of the windows and popups under this object. Init
 * searches all children, inactive ones included, caches each IBaseWindow and then each PopupCustom
 * by runtime type, and calls its init hook. Dispose calls OnDestroy on every IBaseWindow child.
 * Get<T> answers from the cache and otherwise searches the children once, caching and returning
 * the first match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.View;
using CalveVel.View;
using CalveVel.View.Popups;

namespace BubbleBirds5.Controller
{
    public class UIController : Singleton<UIController>
    {
        /// <summary>
        /// Keyed by runtime type. The first object registered for a type is kept and later ones are
        /// ignored.
        /// </summary>
        private Dictionary<Type, System.Object> refUIWindow = new Dictionary<Type, object>();

        public override void Init()
        {           
            CachRefWindow();            
        }
		    

		public override void Dispose()
        {
            // Searches again instead of using the cache, so windows added since Init are included.
            IBaseWindow[] baseWindows = GetComponentsInChildren<IBaseWindow>(true);
            if(baseWindows != null)
            {
                foreach(var window in baseWindows)
                {
                    window.OnDestroy();
                }
            }
        }


        protected virtual void CachRefWindow()
        {
            IBaseWindow[] baseWindows = GetComponentsInChildren<IBaseWindow>(true);

			if (baseWindows != null)
			{
				foreach (var baseWindow in baseWindows)
				{
					CachWindow(baseWindow);
                    baseWindow.OnInit();
				}
			}

            // Popups are cached after windows, so a type already registered as a window keeps that
            // entry.
            PopupCustom[] popupCustoms = GetComponentsInChildren<PopupCustom>(true);

            if (popupCustoms != null)
            {
                foreach (var popup in popupCustoms)
                {
                    CachWindow(popup);
                    popup.Init();
                }
            }
        }

        private void CachWindow(System.Object popup)
        {
            if (!refUIWindow.ContainsKey(popup.GetType()))
            {
                refUIWindow.Add(popup.GetType(), popup);
            }
        }

        private void ChachWindow<T>() where T : MonoBehaviour
        {
            if (!refUIWindow.ContainsKey(typeof(T)))
            {
                refUIWindow.Add(typeof(T), Get<T>());
            }
        }

        /// <summary>
        /// Looks in the cache first, then searches the children. With no match it logs and returns
        /// null without caching, so the next call searches again. With several matches it logs and
        /// uses the first. A type T that no object has as its exact runtime type never matches the
        /// cache key of an object cached by Init, so it is searched for and cached separately.
        /// </summary>
        public T Get<T>() where T : MonoBehaviour
        {
            if (refUIWindow.ContainsKey(typeof(T)))
            {
                return refUIWindow[typeof(T)] as T;
            }

            T retVal = null;

            T[] sceneObjs = transform.GetComponentsInChildren<T>(true);
            
            if (sceneObjs.Length == 0)
            {
                Debug.LogError("No " + typeof(T) + " on scene");
                return retVal;
            }
            else if (sceneObjs.Length > 1)
            {
                Debug.LogError("Several " + typeof(T) + " on scene");
                retVal = sceneObjs[0];
            }
            else
            {
                retVal = sceneObjs[0];
            }

            refUIWindow.Add(typeof(T), retVal);

            return retVal;

        }
    }
}
