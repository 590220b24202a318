/*
 * Creates tutorial elements from prefabs as children of the tutorial panel and keeps each one in a
 * dictionary under a "<type>_<id>" key. Every setter looks the view up and does nothing when it is
 * missing, so commands on elements that were never prepared or were removed are silently ignored.
 * Init must run before PrepareElement, because until then there is no panel or element holder and
 * creation only logs an error. The Identifier methods ignore the type and take the first view
 * whose stored ElementID matches. Tweens are keyed to each view's transform, which lets
 * RemoveElement and StopAllTweens kill them.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.TutorialSystem.View
{
    /// <summary>
    /// Carries out tutorial commands on the elements it creates in the tutorial panel. Elements are
    /// found by type and id; the Identifier methods find them by id alone.
    /// </summary>
    public class TutorialCommandController : ITutorialCommandController
    {
        #region fields

        /// <summary>
        /// Set by Init; while it is null, PrepareElement creates nothing.
        /// </summary>
        private TutorialPanelHolder _panelHolder;
        /// <summary>
        /// While it is null, GetElement returns null for every type.
        /// </summary>
        private TutorialElementHolder _elementHolder;
        /// <summary>
        /// Keys come from GetKey, so the same id under two types gives two separate entries.
        /// </summary>
        private readonly Dictionary<string, TutorialElementView> _elements = new Dictionary<string, TutorialElementView>();

        #endregion

        #region methods

        /// <summary>
        /// Does no setup, so Init has to follow before any element can be created.
        /// </summary>
        public static TutorialCommandController Create()
        {
            return new TutorialCommandController();
        }

        /// <summary>
        /// Called for each menu scene; elements of the previous scene are gone with it.
        /// </summary>
        public void Init(TutorialPanelHolder panelHolder, TutorialElementHolder elementHolder)
        {
            _panelHolder = panelHolder;
            _elementHolder = elementHolder;
            // Only forgets the views and destroys none of them.
            _elements.Clear();
        }

        public ElementHolder GetElement(ElementType elementType)
        {
            // Before Init this returns null, and PrepareElement then logs an error.
            if (_elementHolder == null) return null;
            return _elementHolder.GetElement(elementType);
        }

        public TutorialElementView GetElementView(ElementType elementType, string elementID)
        {
            TutorialElementView view;
            // On a miss TryGetValue leaves view null, so an unknown type and id yield null.
            _elements.TryGetValue(GetKey(elementType, elementID), out view);
            return view;
        }

        /// <summary>
        /// Creates the element from its prefab in the tutorial panel, once per type and id.
        /// </summary>
        public void PrepareElement(ElementType elementType, string elementID)
        {
            var key = GetKey(elementType, elementID);
            // A second call with the same type and id does nothing and keeps the first view and
            // its id.
            if (_elements.ContainsKey(key)) return;

            var holder = GetElement(elementType);
            // If the holder entry, its prefab or the panel is missing, nothing is created and the
            // later setters for this key find nothing.
            if (holder == null || holder.ElementPrefab == null || _panelHolder == null)
            {
                Debug.LogErrorFormat("[{0}] PrepareElement: no prefab or panel for {1}", GetType().Name, elementType);
                return;
            }

            // NGUITools.AddChild instantiates the prefab as a child of the panel's object.
            var elementObject = NGUITools.AddChild(_panelHolder.gameObject, holder.ElementPrefab);
            var view = elementObject.GetComponent<TutorialElementView>();
            if (view == null)
            {
                // A view added here has Widget and Label unset, so the size, color, alpha, text
                // and main-depth setters skip it; only the child-depth pass of SetDepth still
                // applies.
                view = elementObject.AddComponent<TutorialElementView>();
            }
            // The id is stored on the view so that FindByID can match it without the type.
            view.ElementID = elementID;
            _elements.Add(key, view);
        }

        public void RemoveElement(ElementType elementType, string elementID)
        {
            var key = GetKey(elementType, elementID);
            TutorialElementView view;
            if (!_elements.TryGetValue(key, out view)) return;

            // The entry is removed first, so even a view that is already destroyed leaves the
            // dictionary.
            _elements.Remove(key);
            if (view != null)
            {
                // Kills the tweens started on the transform before destroying it, so none keeps
                // driving the destroyed object.
                DOTween.Kill(view.transform);
                Object.Destroy(view.gameObject);
            }
        }

        public void SetElementPosition(ElementType elementType, string elementID, Vector3 position)
        {
            var view = GetElementView(elementType, elementID);
            if (view == null) return;
            view.transform.localPosition = position;
        }

        public void SetElementSize(ElementType elementType, string elementID, Vector2 size)
        {
            var view = GetElementView(elementType, elementID);
            if (view == null || view.Widget == null) return;
            // The casts truncate toward zero, so a width of 120.7 becomes 120.
            view.Widget.width = (int)size.x;
            view.Widget.height = (int)size.y;
        }

        public void SetElementDepth(ElementType elementType, string elementID, int depth, bool sameDepthforAllChild)
        {
            SetDepth(GetElementView(elementType, elementID), depth, sameDepthforAllChild);
        }

        public void SetElementRotation(ElementType elementType, string elementID, Vector3 rotationVector)
        {
            var view = GetElementView(elementType, elementID);
            if (view == null) return;
            view.transform.localEulerAngles = rotationVector;
        }

        public void SetElementVisability(ElementType elementType, string elementID, bool visible)
        {
            var view = GetElementView(elementType, elementID);
            if (view == null) return;
            // A hidden element stays in the dictionary and can still be found and changed.
            view.gameObject.SetActive(visible);
        }

        public void SetElementText(ElementType elementType, string elementID, string text)
        {
            var view = GetElementView(elementType, elementID);
            if (view == null || view.Label == null) return;
            view.Label.text = text;
        }

        public void SetElementScale(ElementType elementType, string elementID, Vector3 scaleVector)
        {
            var view = GetElementView(elementType, elementID);
            if (view == null) return;
            view.transform.localScale = scaleVector;
        }

        public void SetElementColor(ElementType elementType, string elementID, Color color)
        {
            var view = GetElementView(elementType, elementID);
            if (view == null || view.Widget == null) return;
            view.Widget.color = color;
        }

        public void SetElementAlpha(ElementType elementType, string elementID, float alpha)
        {
            var view = GetElementView(elementType, elementID);
            if (view == null) return;
            view.SetWidgetAlpha(alpha);
        }

        public void SetElementIdentifierNewParent(string elementID, string parentID)
        {
            // Each lookup takes the first view with that id, whatever its type.
            var view = FindByID(elementID);
            var parent = FindByID(parentID);
            if (view == null || parent == null) return;
            // With worldPositionStays false the local position, rotation and scale are kept, so
            // the element keeps its local placement and moves to the new parent's space.
            view.transform.SetParent(parent.transform, false);
        }

        public void SetElementIdentifierDepth(string elementID, int depth, bool sameDepthforAllChild)
        {
            SetDepth(FindByID(elementID), depth, sameDepthforAllChild);
        }

        public void SetElementIdentifierVisability(string elementID, bool visible)
        {
            var view = FindByID(elementID);
            if (view == null) return;
            view.gameObject.SetActive(visible);
        }

        public void SetElementMotionAnimation(ElementType elementType, string elementID, Vector3 targetPosition, float duration, Ease easeType
            , int loopTimes, LoopType loopType)
        {
            var view = GetElementView(elementType, elementID);
            if (view == null) return;
            // The move starts from the current local position, and in DOTween a loop count of -1
            // loops forever. The transform is the tween's target, which is what the Kill calls
            // match.
            view.transform.DOLocalMove(targetPosition, duration).SetEase(easeType).SetLoops(loopTimes, loopType);
        }

        /// <summary>
        /// Stops the tweens of every element this controller created.
        /// </summary>
        public void StopAllTweens()
        {
            // Reaches only views in the dictionary and leaves each one where its tween stopped.
            foreach (var view in _elements.Values)
            {
                if (view != null)
                {
                    DOTween.Kill(view.transform);
                }
            }
        }

        #endregion

        #region private

        private static string GetKey(ElementType elementType, string elementID)
        {
            // For example, id "arrow" gives "<type name>_arrow".
            return string.Format("{0}_{1}", elementType, elementID);
        }

        private TutorialElementView FindByID(string elementID)
        {
            // The scan is linear, and Dictionary enumeration order is not defined, so when two
            // types share an id the view found is not fixed.
            foreach (var view in _elements.Values)
            {
                if (view != null && view.ElementID == elementID)
                {
                    return view;
                }
            }
            return null;
        }

        /// <summary>
        /// Sets the main widget's depth; with sameDepthforAllChild every child widget gets it too.
        /// </summary>
        private void SetDepth(TutorialElementView view, int depth, bool sameDepthforAllChild)
        {
            if (view == null) return;
            if (view.Widget != null)
            {
                view.Widget.depth = depth;
            }
            if (!sameDepthforAllChild) return;

            // With true, inactive children are included, and so are the widgets on the view's own
            // object, so the main widget is set again.
            foreach (var widget in view.GetComponentsInChildren<UIWidget>(true))
            {
                widget.depth = depth;
            }
        }

        #endregion
    }
}
