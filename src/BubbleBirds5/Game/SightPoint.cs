/*
 * A marker placed at one point of the sight path. SetPoint moves and rotates it to the given data
 * and shows only the particle group whose TypePoint matches the point's type. It recolors those
 * particles for the bullet type through the particle helper, and shifts turn points 7 units
 * horizontally. Init must run before SetPoint, because it caches the transform; it also leaves
 * only groups of type none shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace BubbleBirds5.Game
{
    public class SightPoint : MonoBehaviour
    {
        [SerializeField]
        private List<ParticlesPoint> _particles = new List<ParticlesPoint>();
        [SerializeField]
        private IParticleSightHelper _particleFabric;

        private DataPoint _oldData;
        private BulletType _bulletType = BulletType.Blue;

        private Transform _transform;
        private bool _isActive;

        public bool IsActive
        {
            get
            {
                // Reports the GameObject's own active flag.
                return gameObject.activeSelf;
            }
            set
            {
                _isActive = value;
                gameObject.SetActive(value);
            }
        }

        public void Init()
        {
            _transform = transform;
            ActiveParticlesType(BulletType.Blue, TypePoint.none);
        }

        public void SetPoint(DataPoint point, BulletType bulletType)
        {
            _transform.localPosition = point.position;
            _transform.localRotation = point.rotation;

            _bulletType = bulletType;
            ActiveParticlesType(bulletType, point.type);
            ChangeTransform(point.type);
            _oldData = point;
        }

        private void ActiveParticlesType(BulletType bulletType, TypePoint type)
        {
            foreach (var item in _particles)
            {
                // Only groups whose type equals the point type are recolored and shown, and all
                // others are hidden; an alphaPoint, for example, shows only alphaPoint groups, if
                // there are any.
                bool isActive = type == item.type;
                if (isActive)
                {
                    item.SetType(_particleFabric, bulletType);
                }
                item.IsActive = isActive;
            }
        }
        
        /// <summary>
        /// Only turn points move, by 7 units along world x. The shift is negative when local x is
        /// below zero, so local x -120 moves 7 to the left.
        /// </summary>
        private void ChangeTransform(TypePoint type)
        {
            switch (type)
            {
                case TypePoint.turn:
                    int offset = 7;
                    Vector3 pos = _transform.position;
                    if(_transform.localPosition.x < 0)
                        offset *= -1;
                    pos.x += offset;
                    _transform.position = pos;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Inspector-set group of particle systems shown for one point type.
        /// </summary>
        [Serializable]
        public class ParticlesPoint
        {
            public TypePoint type;
            public ParticleSystem[] particles;

            private bool _isActive;

            public bool IsActive
            {
                get
                {
                    return _isActive;
                }
                set
                {
                    _isActive = value;
                    // Toggles every particle system's GameObject in the group together.
                    foreach (var item in particles)
                    {
                        item.gameObject.SetActive(_isActive);
                    }
                }
            }

            public void SetType(IParticleSightHelper sightHelper, BulletType bulletType)
            {
                foreach (var item in particles)
                {
                    sightHelper.BuildParticle(item, bulletType);
                }
            }
        }

        /// <summary>
        /// A class rather than a struct, so an instance edited through one reference changes
        /// everywhere it is held, including the build list.
        /// </summary>
        public class DataPoint
        {
            public Vector2 position = Vector2.zero;
            public Quaternion rotation = Quaternion.identity;
            public TypePoint type = TypePoint.none;
        }

        /// <summary>
        /// none marks no real path point; Init shows only the groups of this type.
        /// </summary>
        public enum TypePoint
        {
            none = 0,
            start = 1,
            turn = 2,
            alphaPoint = 3,
            end = 4
        }
    }
}
