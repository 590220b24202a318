/*
 * Activates the coin and points its position tween at a world-space target.
 */
using UnityEngine;

public class GiftCoin : MonoBehaviour{
    [SerializeField] private TweenPosition _tweenPosition;

    public void PlayAnimation (Vector3 endPoint) {
        NGUITools.SetActive(gameObject, true);
        // Converts the target into the parent's local space; an object with no parent uses the
        // point unchanged.
        _tweenPosition.to = transform.parent != null ? transform.parent.InverseTransformPoint (endPoint) : endPoint;
    }
}
