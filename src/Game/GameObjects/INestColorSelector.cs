/*
 * Picks the next BulletType color from a given one.
 */
using BubbleBirds5.Game;
using UnityEngine;

namespace Game.GameObjects {
    public interface INestColorSelector {
        BulletType GetNextColor(BulletType color1);
    }
}
