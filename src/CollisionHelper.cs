/*
 * Catches fast-moving small 2D objects that move farther than their collider's smallest extent in
 * one physics step. Init caches components and the layer mask, and StartHelper resets the tracked
 * position and turns checks on. Each active FixedUpdate then raycasts along that step's movement
 * and forwards OnTriggerEnter2D to a trigger it hits.
 */
using System;

using UnityEngine;

/// <summary>
/// Collision helper for many tiny fly objects, that cant make collisions so fast, as needed
/// </summary>
public class CollisionHelper : MonoBehaviour {
    private float _minimumExtent;
    private float _sqrMinimumExtent;
    private Vector2 _previousPosition;
    private Rigidbody2D _objectRigidbody2D;
    private CircleCollider2D _objectCollider2D;
    private bool _isActive;

    private LayerMask _layerMask = -1;   

    public void Init(LayerMask layerMask) {
        _objectRigidbody2D = GetComponent<Rigidbody2D>();
        _objectCollider2D = GetComponent<CircleCollider2D>();
        _previousPosition = _objectRigidbody2D.position;
        // The smallest bounds extent is the movement threshold. Its square is cached so
        // FixedUpdate compares against sqrMagnitude without a square root; an extent of 0.5 gives
        // 0.25.
        _minimumExtent = Mathf.Min(Mathf.Min(_objectCollider2D.bounds.extents.x, _objectCollider2D.bounds.extents.y), _objectCollider2D.bounds.extents.z);
        _sqrMinimumExtent = _minimumExtent * _minimumExtent;
        _layerMask = layerMask;
    }

    public void StartHelper() {
        _previousPosition = _objectRigidbody2D.position;
        _isActive = true;
    }

    public void StopHelper() {
        _isActive = false;       
    }

    void FixedUpdate() {
        if (_isActive) {
            Vector2 movementThisStep = _objectRigidbody2D.position - _previousPosition;
            float movementSqrMagnitude = movementThisStep.sqrMagnitude;

            //check obstacles
            if (movementSqrMagnitude > _sqrMinimumExtent) {
                var raycast2DHit = Physics2D.Raycast(_previousPosition, movementThisStep, Mathf.Sqrt(movementSqrMagnitude), _layerMask.value);
                // Only trigger colliders get the message; any exception thrown by the receiver is
                // logged instead of propagated.
                if (raycast2DHit.collider != null && raycast2DHit.collider.isTrigger) {
                    try {
                        raycast2DHit.collider.SendMessage("OnTriggerEnter2D", _objectCollider2D);
                    } catch (Exception exception) {
                        Debug.LogError("CollisionHelper SendMessage exception (" + raycast2DHit.collider.name + "), " + exception);
                    }
                }
            }
            // Updated on every active step, short ones included, so each check covers just the
            // last step's movement.
            _previousPosition = _objectRigidbody2D.position;
        }
    }
}
