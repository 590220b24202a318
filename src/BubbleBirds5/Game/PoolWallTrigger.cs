/*
 * Sends elements that touch this wall trigger straight away from its centre, at about their old
 * speed with random variation, a speed cap and limited spin.
 */
using System.Collections;
using UnityEngine;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Game
{
	/// <summary>
	/// This class provides functionality to determine collision case with pool wall object.
	/// </summary>
	public class PoolWallTrigger : MonoBehaviour
	{
		private float _normalFactor;
		private float _thisX;
		private float _thisY;

		public void Init(float r)
		{
			// Init must run before any collision, because with _normalFactor at 0 the divisions
			// below give non-finite values. An element this far from the centre gets a unit-length
			// direction.
			_normalFactor = r + GameConsts.CellWidth / 2f;
			_thisX = transform.position.x;
			_thisY = transform.position.y;
		}
		/// <summary>
		/// Process collision with pool wall object.
		/// </summary>
		/// <param name="collidedObject">Collided object.</param>
		public void OnTriggerEnter2D(Collider2D collidedObject)
		{
			StartCoroutine(ProcessCollision(collidedObject.gameObject));
		}

		/// <summary>
		/// Validate game board state to determine game state affected by collision.
		/// </summary>
		/// <param name="collidedObject">Collided object.</param>
		private IEnumerator ProcessCollision(GameObject collidedObject)
		{
			// Waits for the end of the frame, then skips objects destroyed in the meantime or
			// lacking a Rigidbody2D.
			yield return new WaitForEndOfFrame();
			if (collidedObject != null && collidedObject.GetComponent<Rigidbody2D>() != null)
            {
				float normX = (collidedObject.transform.position.x - _thisX) / _normalFactor;
				float normY = (collidedObject.transform.position.y - _thisY) / _normalFactor;
				float vectorLenth = collidedObject.GetComponent<Rigidbody2D>().velocity.magnitude;
				// Next(25) yields 0 to 24, so the factor lies between 0.95 and 1.19. Example: an
				// element at distance _normalFactor straight right of the centre, moving at speed
				// 200 with factor 1.0, leaves with velocity (200, 0).
				float normFactor = (0.95f + GameUtils.Instance.GetRandomGenerator().Next(25) / 100f);
				float maxSpeed = 1.5f * Screen.height;
				
                collidedObject.GetComponent<Rigidbody2D>().velocity = new Vector2(normFactor * normX * vectorLenth, normFactor * normY * vectorLenth);
                if (collidedObject.GetComponent<Rigidbody2D>().velocity.magnitude > maxSpeed)
                {
	                collidedObject.GetComponent<Rigidbody2D>().velocity *= maxSpeed / collidedObject.GetComponent<Rigidbody2D>().velocity.magnitude;
                }
                // Spin above 1000 in either direction is replaced by a random 100 to 299 with the
                // same sign.
                if (Mathf.Abs(collidedObject.GetComponent<Rigidbody2D>().angularVelocity) > 1000f)
                {
	                collidedObject.GetComponent<Rigidbody2D>().angularVelocity = (collidedObject.GetComponent<Rigidbody2D>().angularVelocity > 0f
				        ? 100 + GameUtils.Instance.GetRandomGenerator().Next(200)
				        : -100 - GameUtils.Instance.GetRandomGenerator().Next(200));	
                }
				
            }
		}
	}
}
