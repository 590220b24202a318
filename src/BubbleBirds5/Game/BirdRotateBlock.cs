/*
 * Holds a block's rotation fixed while the game board moves by resetting it in LateUpdate to the
 * rotation captured in Init. The board move start and complete events, subscribed in Init, switch
 * this lock on and off. DisableRotationBlock, RemoveSelf and OnDestroy clear the lock or drop the
 * subscriptions. A block given the board's rigidbody through AssignCenter also damps the board's
 * velocity on each locked frame and reports the move finished once the spin is low.
 */
using UnityEngine;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Game
{
    public class BirdRotateBlock : MonoBehaviour
    {
        private Quaternion _initAngle;
        private bool _rotateStop;
        private Rigidbody2D _gameboardRigidBody;
        private bool _isCenter;

        /// <summary>
        /// Stores the current rotation as the one to hold; calling Init twice adds each handler
        /// twice.
        /// </summary>
        public void Init(bool rotateStop = false)
        {
            _rotateStop = rotateStop;
            _initAngle = transform.rotation;
            Singleton<GameEventManager>.Instance.GameBoardMoveStart += StartRotationBlock;
            Singleton<GameEventManager>.Instance.GameBoardMoveComplete += StopRotationBlock;
        }

        private void LateUpdate()
        {
            if (_rotateStop)
            {
                transform.rotation = _initAngle;
                if (_isCenter)
                {
                    // Multiplies again on every locked frame, so after n frames the velocity is
                    // the factor to the nth power times its starting value.
                    _gameboardRigidBody.velocity *= GameConsts.RotatingVelociteFactor;
                    if (Mathf.Abs(_gameboardRigidBody.angularVelocity) <= GameConsts.MinAngularVelocity)
                    {
                        _gameboardRigidBody.velocity = Vector2.zero;
                        // Completion depends on angular speed alone and is reported on every frame
                        // that both the lock and the low spin hold.
                        Singleton<GameEventManager>.Instance.ReportBoardMoveComplete(transform.parent.position.y);
                    }
                }
            }
        }

        private void StartRotationBlock(float targetY)
        {
            _rotateStop = true;
        }

        private void StopRotationBlock(float targetY)
        {
            _rotateStop = false;
        }

        public void AssignCenter(Rigidbody2D gameboardRigidBody)
        {
            _isCenter = true;
            _gameboardRigidBody = gameboardRigidBody;
        }

        public void DisableRotationBlock()
        {
            StopRotationBlock(0);
            Singleton<GameEventManager>.Instance.GameBoardMoveStart -= StartRotationBlock;
            Singleton<GameEventManager>.Instance.GameBoardMoveComplete -= StopRotationBlock;
        }

        public void RemoveSelf()
        {
            StopRotationBlock(0);
            if (Singleton<GameEventManager>.Exist)
            {
                Singleton<GameEventManager>.Instance.GameBoardMoveStart -= StartRotationBlock;
                Singleton<GameEventManager>.Instance.GameBoardMoveComplete -= StopRotationBlock;
            }

            Destroy(this);
        }

        public void OnDestroy()
        {
            if (Singleton<GameEventManager>.Exist)
            {
                Singleton<GameEventManager>.Instance.GameBoardMoveStart -= StartRotationBlock;
                Singleton<GameEventManager>.Instance.GameBoardMoveComplete -= StopRotationBlock;
            }
        }
    }
}
