/*
 * Data for a bird hit: the board hit point, bullet position, type and velocity, plus a settable
 * bullet board point.
 */
using BubbleBirds5.Game;
using BubbleBirds5.Model.Game;
using UnityEngine;

namespace Game.GameObjects {
    public interface IBirdHitParams {
        GameBoardPoint HitPoint { get; }
        Vector2 BulletPosition { get; }
        BulletType Type { get; }
        Vector2 Velocity { get; }
        GameBoardPoint BulletPoint { get; set; }
    }
}
