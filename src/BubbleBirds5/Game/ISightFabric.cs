/*
 * Abstract component that prepares and returns a line color gradient per bullet type.
 */
using UnityEngine;

namespace BubbleBirds5.Game
{
    public abstract class ISightFabric : MonoBehaviour
    {
        public abstract void Init();
        public abstract Gradient GetGradient(BulletType bulletType);
    }
}
