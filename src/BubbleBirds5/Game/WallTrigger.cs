using UnityEngine;

namespace BubbleBirds5.Game
{
	/// <summary>
	/// This class provides functionality to determine collision case with wall object.
	/// </summary>
	public class WallTrigger: MonoBehaviour
	{
		private bool _isLeft;

		public void SetSide(bool isWallLeft)
		{
			_isLeft = isWallLeft;
		}
		
		/// <summary>
		/// Process collision with wall object.
		/// </summary>
		/// <param name="collidedObject">Collided object.</param>
		public void OnTriggerEnter2D(Collider2D collidedObject)
		{
			ProcessCollision(collidedObject);
		}

		/// <summary>
		/// Validate game board state to determine game state affected by collision.
		/// </summary>
		/// <param name="collidedObject">Collided object.</param>
		private void ProcessCollision(Collider2D collidedObject)
		{
			// Bullets pass through. Other pieces get an x velocity pointing away from the wall, so
			// a piece already moving inward is not turned back.
			if (collidedObject != null && !collidedObject.CompareTag("Bullet"))//if not bullet
				{
					collidedObject.GetComponent<Rigidbody2D>().velocity = new Vector2(_isLeft ? Mathf.Abs(collidedObject.GetComponent<Rigidbody2D>().velocity.x) : Mathf.Abs(collidedObject.GetComponent<Rigidbody2D>().velocity.x) * -1, collidedObject.GetComponent<Rigidbody2D>().velocity.y);
				}
			
		}
	}
}
