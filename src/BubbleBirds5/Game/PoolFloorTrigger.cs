using UnityEngine;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Game
{
    /// <summary>
    /// This class provides functionality to determine collision case with pool floor object.
    /// </summary>
    public class PoolFloorTrigger : MonoBehaviour
    {
        /// <summary>
        /// Action that will be invoked in case of collision occurring.
        /// </summary>
        public System.Action<Vector2> CollisionEnter;

        /// <summary>
        /// Process collision with pool floor object.
        /// </summary>
        /// <param name="collidedObject">Collided object.</param>
        private void OnTriggerEnter2D(Collider2D collidedObject)
        {
            ProcessCollision(collidedObject);
        }

        /// <summary>
        /// Process collision with pool floor object.
        /// </summary>
        /// <param name="collidedObject">Collided object.</param>
        private void OnTriggerStay2D(Collider2D collidedObject)
        {
            ProcessCollision(collidedObject);
        }

        /// <summary>
        /// Process collision with pool floor object.
        /// </summary>
        /// <param name="collidedObject">Collided object.</param>
        private void OnTriggerExit2D(Collider2D collidedObject)
        {
            ProcessCollision(collidedObject);
        }

        /// <summary>
        /// Process collision with pool floor object.
        /// </summary>
        /// <param name="collidedObject">Collided object.</param>
        private void ProcessCollision(Collider2D collidedObject)
        {
            var element = collidedObject.gameObject.GetComponent<GameElementBase>();

            // Every element that touches the floor goes back to the pool. Only reserved coloured
            // birds and non-coloured elements raise the event and freeze.
            if (element != null) {
                var e = element as BirdColored;
                if (e != null && e.IsReserved || e == null) {
                    if (CollisionEnter != null) {
                        CollisionEnter(collidedObject.gameObject.transform.position);
                    }
                    collidedObject.GetComponent<Rigidbody2D>().isKinematic = true;
                }

                GameObjectPool.Instance.ReturnToPool(element);
            }
        }
    }
}
