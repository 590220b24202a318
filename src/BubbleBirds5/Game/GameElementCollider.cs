/*
 * Forwards any 2D collision on this cell's collider to CollisionEnter, passing the board cell
 * stored in Center.
 */
using System;
using BubbleBirds5.Model.Game;
using UnityEngine;

namespace BubbleBirds5.Game
{
    public class GameElementCollider : MonoBehaviour
    {
        public Action<GameBoardPoint> CollisionEnter;
        public GameBoardPoint Center;

        #region INIT
        void OnCollisionEnter2D(Collision2D coll)
        {
            if (CollisionEnter != null)
            {
                CollisionEnter.Invoke(Center);
            }
        }
        #endregion
    }
}
