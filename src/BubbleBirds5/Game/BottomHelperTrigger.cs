using UnityEngine;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Game
{
    /// <summary>
    /// This class provides functionality to determine collision case with bottom helper object.
    /// </summary>
    public class BottomHelperTrigger : MonoBehaviour
    {
        /// <summary>
        /// Process collision with bottom helper object.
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
            // Board pieces report a wall hit at their centre. Bullets are handled only while
            // moving downward, so one rising from the launcher passes through.
            if (collidedObject.transform.parent.CompareTag("GameBoard"))//if game board element 
            {
                GameEventManager.Instance.ReportWallHit(collidedObject.gameObject.GetComponent<GameElementBase>().Center);
            }
            else if (collidedObject.CompareTag("Bullet"))
            {
                BirdBulletController bullet = collidedObject.GetComponent<BirdBulletController>();
                // A tagged bullet without the controller is ignored.
                if (bullet != null)
                {
                    if (collidedObject.GetComponent<BirdBulletController>().GetCurrentVelocity().y < 0f)
                    {
                        GameEventManager.Instance.ReportHit(new global::Game.GameObjects.BirdHitParams(null, this.transform.position,
                            BulletType.Red, Vector2.zero, null));
                        BulletEffectManager.Instance.PlayAnimation(BulletEffectManager.AnimationType.Simple,
                            collidedObject.transform.position);
                        BirdBulletController.Instance.ResetBullet();
                    }
                }
            }
        }
    }
}
