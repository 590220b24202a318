/*
 * Commands for tutorial view elements, each addressed by an ElementType and a string element ID.
 * They set position, size, depth, rotation, visibility, text, scale, color and alpha, prepare or
 * remove an element, and run a DOTween motion animation with ease, loop count and loop type. A
 * second group addresses elements by ID alone to reparent them or set their depth and visibility.
 * Lookups return the holder for a type or the view for a type and ID, and StopAllTweens halts
 * running tweens.
 */
using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.TutorialSystem.View
{
    public interface ITutorialCommandProvider
    {
        void SetElementPosition(ElementType elementType, string elementID, Vector3 position);

        void SetElementSize(ElementType elementType, string elementID, Vector2 size);

        void SetElementDepth(ElementType elementType, string elementID, int depth, bool sameDepthforAllChild);

        void SetElementRotation(ElementType elementType, string elementID, Vector3 rotationVector);

        void PrepareElement(ElementType elementType, string elementID);

        void SetElementVisability(ElementType elementType, string elementID, bool visible);

        void RemoveElement(ElementType elementType, string elementID);

        void SetElementText(ElementType elementType, string elementID, string text);

        void SetElementScale(ElementType elementType, string elementID, Vector3 scaleVector);

        void SetElementColor(ElementType elementType, string elementID, Color color);

        void SetElementAlpha(ElementType elementType, string elementID, float alpha);

        void SetElementIdentifierNewParent(string elementID, string parentID);

        void SetElementIdentifierDepth(string elementID, int depth, bool sameDepthforAllChild);

        void SetElementIdentifierVisability(string elementID, bool visible);

        ElementHolder GetElement(ElementType elementType);
        TutorialElementView GetElementView(ElementType elementType, string elementID);
        void SetElementMotionAnimation(ElementType elementType, string elementID, Vector3 targetPosition, float duration, Ease easeType
            , int loopTimes, LoopType loopType);
        void StopAllTweens();
    }
}
