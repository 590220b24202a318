/*
 * Builds and caches one line gradient per bullet type. It uses a single inspector-configured color
 * along the whole line, with alpha going from _alphaOnStart at the start to the color's own alpha
 * in the middle and to _alphaToEnd at the end. Init fills the cache for every BulletType value, so
 * later calls only look up. Bullet types without a configured entry use white.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BubbleBirds5.Game
{
    public class SightFabric : ISightFabric
    {
        [SerializeField]
        private float _alphaToEnd = 0f;
        [SerializeField]
        private float _alphaOnStart = 1f;
        [SerializeField]
        private List<LineParams> _paramsBulletType = new List<LineParams>();

        /// <summary>
        /// Each gradient is built once per type, so inspector changes made after the first build
        /// are not picked up.
        /// </summary>
        private Dictionary<BulletType, Gradient> _cachGradient = new Dictionary<BulletType, Gradient>();

        private LineParams _defaultParams = new LineParams();

        public override void Init()
        {
            foreach (BulletType eType in Enum.GetValues(typeof(BulletType)))
            {
                GetGradient(eType);
            }
        }

        /// <summary>
        /// Returns the same cached Gradient instance on every call for a given type.
        /// </summary>
        public override Gradient GetGradient(BulletType bulletType)
        {
            if (_cachGradient.ContainsKey(bulletType))
            {
                return _cachGradient[bulletType];
            }

            Gradient gradient = new Gradient();
            gradient.mode = GradientMode.Blend;
            Color colorLine = GetParamsForBullet(bulletType).clLine;
            
            // Two equal keys keep the color constant along the line, so only the alpha varies.
            GradientColorKey[] colorKeys = new GradientColorKey[2] {
                new GradientColorKey(colorLine, 0.0f),
                new GradientColorKey(colorLine, 1.0f),
            };
            
            // Blend alpha from opaque at 0% to transparent at 100%
            GradientAlphaKey[] alphaKeys = new GradientAlphaKey[4];
            // Keys sit at 0, 1%, 97% and 100% of the line. With defaults 1 and 0 and a color alpha
            // of 0.6, the line starts opaque, drops to 0.6 almost at once, holds that to 97%, then
            // fades to 0.
            alphaKeys[0] = new GradientAlphaKey(_alphaOnStart, 0.0f);
            alphaKeys[1] = new GradientAlphaKey(colorLine.a, 0.01f);
            alphaKeys[2] = new GradientAlphaKey(colorLine.a, 0.97f);
            alphaKeys[3] = new GradientAlphaKey(_alphaToEnd, 1.0f);
            
            gradient.colorKeys = colorKeys;
            gradient.alphaKeys = alphaKeys;
            
            _cachGradient.Add(bulletType, gradient);
            return gradient;
        }

        /// <summary>
        /// The first entry whose bulletType matches wins; otherwise the default white entry is
        /// used.
        /// </summary>
        private LineParams GetParamsForBullet(BulletType type)
        {
            LineParams result = _paramsBulletType.Find(x => x.bulletType == type);
            if (result != null)
            {
                return result;
            }

            return _defaultParams;
        }

        [Serializable]
        public class LineParams
        {
            public BulletType bulletType = BulletType.Blue;
            public Color clLine = Color.white;
        }
    }
}
