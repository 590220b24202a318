/*
 * Turns a coloured element into the shooter's loaded bullet. SetBullet swaps the attached bullet
 * element when the type changes, returning the old one to the pool and creating the new one at the
 * attach point. PlayBulletAnimation picks the particle system for the current type, optionally
 * shows a shade and starts an endless camera shake, and records the camera position.
 * StopBulletAnimation hides the shade, stops every particle system and restores that position.
 * Play must therefore run before Stop, because Stop uses the particle system and camera position
 * that Play stored.
 */
using BubbleBirds5.Settings;
using DG.Tweening;
using UnityEngine;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Game
{
    public class GameElementBullet : GameElementColored
    {
        [SerializeField]
        private ParticleSystem[] _particleSystems;
        private ParticleSystem _currentParticleSystem;

        [SerializeField]
        protected Transform _pointAttachBullet;

        private Vector3 _mainCamPosition;

        private GameElementAnimated _curBulletElement;
        /// <summary>
        /// Starts as Undefined, so the first SetBullet with any other type creates an element.
        /// </summary>
        private BulletType _currentBulletType = BulletType.Undefined;

        public BulletType CurrentBulletType
        {
            get { return _currentBulletType; }
            protected set { _currentBulletType = value; }
        }

        /// <summary>
        /// Bomb, rainbow and fire count as power-ups; every other type returns false.
        /// </summary>
        public static bool IsPowerUp(BulletType val)
        {
            if (
                val == BulletType.TypeBomb ||
                val == BulletType.TypeRainbow ||
                val == BulletType.TypeFire)
            {
                return true;
            }

            return false;
        }

        public void SetBullet(BulletType type)
        {
            // Setting the same type twice is a no-op and keeps the existing attached element.
            if (CurrentBulletType != type)
            {
                CurrentBulletType = type;

                if (_curBulletElement != null)
                {
                    GameObjectPool.Instance.ReturnToPool(_curBulletElement);
                }
                // 200 is passed as the layer, so CreateBullet calls SetLayer(200, 1) on the new
                // element.
                _curBulletElement = GameElementFactory.Instance.CreateBullet(type, _pointAttachBullet, 200);
            }
        }

        public void PlayBulletAnimation(bool needShade, bool needShake)
        {
            _currentParticleSystem = GetParticle();

            if (needShade == true)
            {
                BulletEffectManager.Instance.ShowShade(0.3f);
            }

            _currentParticleSystem.gameObject.SetActive(true);
            // Captured before shaking starts, so StopBulletAnimation can put the camera back at
            // this position.
            _mainCamPosition = GameUtils.Instance.ScreenCamera.transform.position;

            if (needShake == true)
            {
                ScreenShake(true);
            }
        }

        public void StopBulletAnimation()
        {
            BulletEffectManager.Instance.HideShade();
            _currentParticleSystem.gameObject.SetActive(false);
            ScreenShake(false);

            foreach (ParticleSystem system in _particleSystems)
            {
                system.Stop();
            }
        }

        private ParticleSystem GetParticle()
        {
            // Hides the previously active system before a new one is chosen.
            if (_currentParticleSystem != null && _currentParticleSystem.gameObject.activeInHierarchy)
            {
                _currentParticleSystem.gameObject.SetActive(false);
            }

            // This mapping needs at least four systems: 0 for colours and any other type, 1 for
            // rainbow, 2 for bomb, 3 for fire.
            switch (CurrentBulletType)
            {
                case BulletType.TypeRainbow:
                    return _particleSystems[1];
                case BulletType.TypeFire:
                    return _particleSystems[3];
                case BulletType.TypeBomb:
                    return _particleSystems[2];
                default:
                    return _particleSystems[0];
            }
        }

        private void ScreenShake(bool startShake)
        {
            if (startShake == true)
            {
                Tweener shake = GameUtils.Instance.ScreenCamera.
                    DOShakePosition(GameConsts.MainFireShakeDuration, GameConsts.MainFireShakeStreingth, GameConsts.MainFireShakeVibration, 
                    GameConsts.MainFireShakeRnd, GameConsts.MainFireShakeFade).
                    SetLoops(-1);
                // The string id lets the stop branch kill this tween by id; SetLoops(-1) makes it
                // repeat until then.
                shake.id = "bulletFlightShake";
            }
            else
            {
                // Killing the shake leaves the camera displaced, so its position is reset to the
                // value saved in PlayBulletAnimation.
                DOTween.Kill("bulletFlightShake");
                GameUtils.Instance.ScreenCamera.transform.position = _mainCamPosition;
            }
        }
    }
}
