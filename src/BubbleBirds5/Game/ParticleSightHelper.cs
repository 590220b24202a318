/*
 * Sets the start color of particle systems tagged Colored to a color configured per bullet type in
 * the inspector. When no entry matches the bullet type, it falls back to a default entry whose
 * color is white.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BubbleBirds5.Game
{
    public class ParticleSightHelper : IParticleSightHelper
    {
        [SerializeField]
        private List<ParticlesParams> _particleParamsBulletType = new List<ParticlesParams>();

        private ParticlesParams _defaultParams = new ParticlesParams();

        public override void BuildParticle(ParticleSystem particle, BulletType bulletType)
        {
            // Particles without the Colored tag keep their own start color untouched.
            if (particle.CompareTag("Colored"))
            {
                // The main module is an accessor onto the particle system, so setting startColor
                // through this local changes the system itself.
                var main = particle.main;
                ParticlesParams particlesParams = GetParamsForBullet(bulletType);
                main.startColor = particlesParams.clLine;
            }
        }

        private ParticlesParams GetParamsForBullet(BulletType type)
        {
            // Find returns the first matching entry, so later entries for the same bullet type are
            // ignored; it returns null when none matches.
            ParticlesParams result = _particleParamsBulletType.Find(x => x.bulletType == type);
            if (result != null)
            {
                return result;
            }

            return _defaultParams;
        }

        [Serializable]
        public class ParticlesParams
        {
            public BulletType bulletType = BulletType.Blue;
            public Color clLine = Color.white;
        }
    }
}
