/*
 * Caches one line gradient per bullet type, like SightFabric, but takes the colors from a gradient
 * configured per type in the inspector. It overwrites that gradient's alpha keys with the three
 * serialized alpha values. Init builds the entry for every BulletType value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BubbleBirds5.Game
{
    public class SightGradientFabric : ISightFabric
    {
        [SerializeField]
        private float _alphaToEnd = 0f;
        [SerializeField]
        private float _alphaCommon = 1f;
        [SerializeField]
        private float _alphaOnStart = 1f;
        [SerializeField]
        private List<LineParams> _paramsBulletType = new List<LineParams>();

        private Dictionary<BulletType, Gradient> _cachGradient = new Dictionary<BulletType, Gradient>();

        private LineParams _defaultParams = new LineParams();

        public override void Init()
        {
            foreach (BulletType eType in Enum.GetValues(typeof(BulletType)))
            {
                GetGradient(eType);
            }
        }

        public override Gradient GetGradient(BulletType bulletType)
        {
            if (_cachGradient.ContainsKey(bulletType))
            {
                return _cachGradient[bulletType];
            }

            // The configured Gradient object itself is modified and cached, not a copy, so the
            // alpha keys in its LineParams entry change too. Unconfigured types all share the
            // single default gradient object.
            Gradient gradient = GetParamsForBullet(bulletType).gradientLine;
            
            // Blend alpha from opaque at 0% to transparent at 100%
            GradientAlphaKey[] alphaKeys = new GradientAlphaKey[4];
            // Alpha is _alphaOnStart at 0, _alphaCommon from 1% to 97%, then _alphaToEnd at 100%.
            // With the defaults the line stays fully opaque until it fades out over the last 3%.
            alphaKeys[0] = new GradientAlphaKey(_alphaOnStart, 0.0f);
            alphaKeys[1] = new GradientAlphaKey(_alphaCommon, 0.01f);
            alphaKeys[2] = new GradientAlphaKey(_alphaCommon, 0.97f);
            alphaKeys[3] = new GradientAlphaKey(_alphaToEnd, 1.0f);
            gradient.alphaKeys = alphaKeys;

            _cachGradient.Add(bulletType, gradient);
            return gradient;
        }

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
            public Gradient gradientLine = new Gradient();
        }
    }
}
