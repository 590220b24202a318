/*
 * Nest bird that shows the next bullet: it keeps one pooled bullet element attached at
 * _pointAttachBullet, swapping it only when the bullet type changes, and toggles between normal
 * and alarm particle lights in response to game events. Init subscribes to the alarm and
 * level-restart events, and OnDestroy removes those subscriptions.
 */
using BubbleBirds5.Model.Game;
using BubbleBirds5.Model.Game.Birds;
using Spine.Unity;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using Color = BubbleBirds5.Model.Game.Birds.Color;

namespace BubbleBirds5.Game
{
    public class GameElementNestBird : GameElementBullet
    {
        [SerializeField]
        private ParticleSystem _lightBackBirdNormal;
        [SerializeField]
        private ParticleSystem _lightBackBirdAlarm;

        private GameElementAnimated _currentBullet;

        public void Init()
        {
            Singleton<GameEventManager>.Instance.AlarmAnimationSetAction += SetAlarmAnimation;
            Singleton<GameEventManager>.Instance.LevelRestartInitAction += ResetNestBird;
            SetAlarmAnimation(false);
        }

        public void SetBullet(Color color, bool small = false)
        {
            // Casts the colour's numeric value directly to BulletType.
            SetBullet((BulletType) color, small);
        }
        
        public void SetBullet(BulletType type, bool small = false)
        {
            // The same type keeps the existing bullet; only the scale and the report below are
            // redone.
            if (CurrentBulletType != type)
            {
                CurrentBulletType = type;
                if (_currentBullet != null)
                    Singleton<GameObjectPool>.Instance.ReturnToPool(_currentBullet);
                _currentBullet = Singleton<GameElementFactory>.Instance.CreateBullet(type, _pointAttachBullet, 200);
            }

            if (_currentBullet != null)
            {
                // Scale is applied on every call: full size normally, or GameConsts.NestBirdScale
                // in x and y when small.
                _currentBullet.transform.localScale = !small
                    ? Vector3.one
                    : new Vector3(GameConsts.NestBirdScale, GameConsts.NestBirdScale, 1f);
            }

            if (!small)
            {
                // Only a full-size call reports a change, and it reports even when the type did
                // not change.
                Singleton<GameEventManager>.Instance.ReportFirstNestBirdChanged(type);
            }
        }

        private void SetAlarmAnimation(bool startPlay)
        {
            // Exactly one light is active, normal when startPlay is false and alarm when true;
            // missing particle references are skipped.
            if(_lightBackBirdNormal)
                _lightBackBirdNormal.gameObject.SetActive(!startPlay);
            if (_lightBackBirdAlarm)
                _lightBackBirdAlarm.gameObject.SetActive(startPlay);
        }

        private void ResetNestBird()
        {
            SetAlarmAnimation(false);
        }

        public void OnDestroy()
        {
            if (Singleton<GameEventManager>.Exist)
            {
                Singleton<GameEventManager>.Instance.AlarmAnimationSetAction -= SetAlarmAnimation;
                Singleton<GameEventManager>.Instance.LevelRestartInitAction -= ResetNestBird;
            }
        }
    }
}
