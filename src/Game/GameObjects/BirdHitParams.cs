/*
 * Carries one bird hit to ReportHit listeners: the hit cell, world position, bullet type, velocity
 * and settling point.
 */
using BubbleBirds5.Game;
using BubbleBirds5.Model.Game;
using UnityEngine;

namespace Game.GameObjects
{
    public class BirdHitParams : IBirdHitParams
    {
        public BirdHitParams(GameBoardPoint hitPoint, Vector2 actualBulletPosition, BulletType bulletType, Vector2 velocity, GameBoardPoint bulletPoint = null)
        {
            HitPoint = hitPoint;
            BulletPosition = actualBulletPosition;
            Type = bulletType;
            Velocity = velocity;
            BulletPoint = bulletPoint;
        }

        public GameBoardPoint HitPoint { get; private set; }

        public Vector2 BulletPosition { get; private set; }

        public BulletType Type { get; private set; }

        public Vector2 Velocity { get; private set; }

        /// <summary>
        /// The only publicly settable value; it is null when omitted, as in the out-of-bounds miss
        /// report.
        /// </summary>
        public GameBoardPoint BulletPoint { get; set; }
    }
}
