using System.Collections;
using UnityEngine;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Game
{
    /// <summary>
    /// This class provides functionality to determine collision case with bounds helper object.
    /// </summary>
    public class BoundsHelperTrigger : MonoBehaviour
    {
        /// <summary>
        /// Process collision with bounds helper object.
        /// </summary>
        /// <param name="collidedObject">Collided object.</param>
        private void OnTriggerEnter2D(Collider2D collidedObject)
        {
			// Deferred to the end of the frame, so the hit is reported after this frame's physics
			// and updates.
			StartCoroutine(ProcessCollision(collidedObject.gameObject));
        }

        /// <summary>
        /// Validate game board state to determine game state affected by collision.
        /// </summary>
        /// <param name="collidedObject">Collided object.</param>
        private IEnumerator ProcessCollision(GameObject collidedObject)
        {
            yield return new WaitForEndOfFrame();
            // Assumes every object entering this trigger carries a GameElementBase.
            GameEventManager.Instance.ReportWallHit(collidedObject.GetComponent<GameElementBase>().Center);
        }
    }
}
