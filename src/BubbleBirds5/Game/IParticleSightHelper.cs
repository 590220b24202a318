/*
 * Abstract component that styles a sight particle system for a given bullet type.
 */
using UnityEngine;

namespace BubbleBirds5.Game
{
    public abstract class IParticleSightHelper : MonoBehaviour
    {
        public abstract void BuildParticle(ParticleSystem particle, BulletType bulletType);
    }
}
