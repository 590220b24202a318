/*
 * Base for views that show or hide either at once, by toggling the GameObject, or through an
 * animation supplied by a subclass. The animated path stores the callback and tag and sets
 * Animated. The subclass then calls EndShowAnimate or EndHideAnimate when it finishes, which
 * updates Showed and invokes the stored callback with the tag.
 */
using System;
using UnityEngine;

namespace BubbleBirds5.View.Animation
{
    public abstract class AnimationViewCompanentBase : MonoBehaviour, IAnimationViewComponent
    {
        protected Action<object> _callback;
        protected object _tagObj;

        private Transform _cachedTransform;

        public Transform CachedTransform
        {
            // The transform is looked up on first access and cached after that.
            get { return _cachedTransform ?? (_cachedTransform = transform); }
        }

        public bool Showed { get; private set; }
        public bool Animated { get; private set; }

        /// <summary>
        /// The instant path ignores callback and tagObj, so the callback is never invoked.
        /// </summary>
        public virtual void Show(bool animate = false, Action<object> callback = null, object tagObj = null)
        {
            if (!animate)
            {
                gameObject.SetActive(true);
                Showed = true;
            }
            else
                ShowAnimate(callback, tagObj);
        }

        /// <summary>
        /// The base version does not activate the GameObject and does not set Showed; Showed
        /// becomes true only when EndShowAnimate runs.
        /// </summary>
        protected virtual void ShowAnimate(Action<object> callback, object tagObj)
        {
            // A second animated call made before the first one ends overwrites the stored
            // callback, so only the latest callback is invoked.
            _callback = callback;
            _tagObj = tagObj;

            Animated = true;
        }

        public virtual void Hide(bool animate = false, Action<object> callback = null, object tagObj = null)
        {
            if (!animate)
            {
                gameObject.SetActive(false);
                Showed = false;
            }
            else
                HideAnimate(callback, tagObj);
        }

        protected virtual void HideAnimate(Action<object> callback, object tagObj)
        {
            _callback = callback;
            _tagObj = tagObj;


            Animated = true;
        }

        /// <summary>
        /// The stored callback is kept after it is invoked, so a later End call without a new
        /// ShowAnimate or HideAnimate invokes it again.
        /// </summary>
        protected void EndShowAnimate()
        {
            Showed = true;
            if (_callback != null)
                _callback(_tagObj);
        }

        protected void EndHideAnimate()
        {
            Showed = false;
            if (_callback != null)
                _callback(_tagObj);
        }
    }
}
