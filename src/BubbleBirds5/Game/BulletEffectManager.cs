/*
 * Plays pooled particle effects at bullet impact points and dims the screen with a shade sprite
 * while the larger effects run. InitManager must run first to build the per-type pools and cache
 * the shade sprite. PlayAnimation takes an idle instance of the requested type, growing the pool
 * when all are busy, plays it and starts a coroutine that waits for it to stop, then deactivates
 * it, hides the shade and fires the caller's callbacks. _shadeCounter counts the effects holding
 * the shade, so the shade fades out only after the last of them ends.
 */
using System.Collections;

using UnityEngine;
using DG.Tweening;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Game
{
    public class BulletEffectManager : Singleton<BulletEffectManager>
    {
        public enum AnimationType
        {
            Bomb = 0,
            Fire,
            Rainbow,
            Simple
        }

        [SerializeField] private GameObject _shadeSpriteObject;
        [SerializeField] private GameObject _psParentObject;
        [SerializeField] private ParticleSystem[] _bombAnimator;
        [SerializeField] private ParticleSystem[] _bombPostEffect;
        [SerializeField] private ParticleSystem[] _fireAnimator;
        [SerializeField] private ParticleSystem[] _rainbowAnimator;
        [SerializeField] private ParticleSystem[] _simpleAnimator;

        /// <summary>
        /// Fade-in durations indexed by (int)AnimationType: Bomb and Fire fade over 0.15 s, and
        /// Rainbow gets 0, so it counts toward the shade without showing it.
        /// </summary>
        private readonly float[] _shadeTime = {0.15f, 0.15f, 0f};
        private tk2dSprite _shadeSprite;
        private ParticleSystem[][] _particleSystem;
        private int[] _particleSystemCount;
        private int _shadeCounter;
        private AnimationType _currentType;

        public void InitManager()
        {
            _particleSystem = new ParticleSystem[5][];
            _particleSystem[0] = _bombAnimator;
            _particleSystem[1] = _fireAnimator;
            _particleSystem[2] = _rainbowAnimator;
            _particleSystem[3] = _simpleAnimator;

            _particleSystemCount = new int[4];
            _particleSystemCount[0] = _particleSystem[0].Length;
            _particleSystemCount[1] = _particleSystem[1].Length;
            _particleSystemCount[2] = _particleSystem[2].Length;
            _particleSystemCount[3] = _particleSystem[3].Length;

            _shadeCounter = 0;

            _shadeSpriteObject.transform.localScale = new Vector3(4000, 4000, 0);
            _shadeSprite = _shadeSpriteObject.GetComponent<tk2dSprite>();
        }

        public ParticleSystem GetParticleSystem(AnimationType type)
        {
            // Returns instance 0 of the type's pool, which is also the template PlayAnimation
            // clones; an empty pool throws here.
            return _particleSystem[(int)type][0];
        }

        public void PlayAnimation(AnimationType type, Vector2 position, System.Action callback = null,
	        System.Action<GameElementBase> elementCallback = null, GameElementBase elementCallbackTarget = null)
        {
            _currentType = type;

            // Effects positioned below the bottom bound are dropped, and callback and
            // elementCallback are then never invoked.
            if (position.y < GameUtils.Instance.GetBottomBound())
                return;

            var counter = -1;
            for (var i = 0; i < _particleSystemCount[(int)_currentType]; i++)
            {
                if ((int)_currentType == 0 && _particleSystem[0][i].isPlaying == false)
                {
                    counter = i;
                    break;
                }
                if (_particleSystem[(int)_currentType][i].isPlaying == false)
                {
                    counter = i;
                    break;
                }
            }
                
            // When every instance is busy, the pool grows by one slot and a clone of the first one
            // fills it.
            if (counter == -1 && _particleSystemCount[(int)_currentType] > 0)
            {
                // Example: with a Fire pool of 3 that are all playing, the array grows to 4, index
                // 3 gets a clone of instance 0 under the same parent, counter becomes 3 and the
                // stored count 4. An empty pool has nothing to clone and ends in the overflow log.
                System.Array.Resize(ref _particleSystem[(int)_currentType], _particleSystemCount[(int)_currentType] + 1);
                _particleSystem[(int)_currentType][_particleSystemCount[(int)_currentType]] =
                    Instantiate(_particleSystem[(int)_currentType][0].gameObject).GetComponent<ParticleSystem>();
                _particleSystem[(int)_currentType][_particleSystemCount[(int)_currentType]].transform.parent =
                    _particleSystem[(int)_currentType][0].transform.parent;
                counter = _particleSystemCount[(int)_currentType];
                _particleSystemCount[(int)_currentType]++;
            }

            if (counter != -1)
            {
                if (_psParentObject.activeInHierarchy == false)
                {
                    _psParentObject.SetActive(true);
                }
                _particleSystem[(int)_currentType][counter].transform.position = position;
                _particleSystem[(int)_currentType][counter].gameObject.SetActive(true);
                _particleSystem[(int)_currentType][counter].Play(true);
                if (type != AnimationType.Simple)
                    ShowShade(_shadeTime[(int)(type)]);

                // Each played effect gets its own waiter, which calls HideShade once, Simple ones
                // included, although they never called ShowShade; the clamp in HideShade keeps the
                // counter at zero or above.
                StartCoroutine(WaitingStopParticleSystem(_particleSystem[(int)type][counter],
                    callback, elementCallback, elementCallbackTarget));

                // Bomb also shakes both the screen camera and the player camera with the tuned
                // constants and reports a bomb power-up match, while Fire only reports its match.
                if ((int)_currentType == 0)
                {
                    Camera cam = GameUtils.Instance.ScreenCamera;
                    cam.DOShakePosition(GameConsts.MainBombShakeDuration, GameConsts.MainBombShakeStreingth, GameConsts.MainBombShakeVibration, GameConsts.MainBombShakeRnd, GameConsts.MainBombShakeFade);
                    Camera playerCam = GameUtils.Instance.PlayerCamera;
                    playerCam.DOShakePosition(GameConsts.PlayerBombShakeDuration, GameConsts.PlayerBombShakeStreingth, GameConsts.PlayerBombShakeVibration, GameConsts.PlayerBombShakeRnd, GameConsts.PlayerBombShakeFade);
                    GameEventManager.Instance.ReportPowerupMatch(BulletType.TypeBomb);
                }
                else if (_currentType == AnimationType.Fire)
                {
                    GameEventManager.Instance.ReportPowerupMatch(BulletType.TypeFire);
                }
                
            }
            else
            {
                Debug.LogError(type + " pool overflow!");
            }
        }

        IEnumerator WaitingStopParticleSystem(ParticleSystem particle,
	        System.Action callback, System.Action<GameElementBase> elementCallback, GameElementBase elementCallbackTarget)
        {
            // After a 0.3 s head start, the loop yields one frame at a time, since a bool yield
            // just waits a frame, until the system reports stopped. It then deactivates the
            // system, hides the shade, and invokes callback before elementCallback with its
            // target.
            yield return new WaitForSeconds(0.3f); // for some particles IsAlive not working fast
            while (true)
            {
                yield return particle.isPlaying;
                if (particle.isStopped)
                {
                    particle.gameObject.SetActive(false);
                    HideShade();

                    if (callback != null)
                    {
                        callback();
                    }

                    if (elementCallback != null)
                    {
                        elementCallback(elementCallbackTarget);
                    }

                    yield break;
                }
            }
        }
        
        IEnumerator WaitingStopParticleSystem(ParticleSystem particle)
        {
            yield return new WaitForSeconds(0.3f); // for some particles IsAlive not working fast
            while (true)
            {
                yield return particle.isPlaying;
                if (particle.isStopped)
                {
                    particle.gameObject.SetActive(false);
					
                    yield break;
                }
            }
        }

        public void ShowShade(float time)
        {
            // The counter rises even when time is zero or less, so each call still pairs with the
            // HideShade call from the effect's waiter.
            _shadeCounter++;

            if (time <= 0f)
                return;

            if (_shadeSpriteObject.activeInHierarchy == false)
            {
                _shadeSpriteObject.SetActive(true);

                // Stops every tween targeting this manager without completing it, then fades the
                // alpha from 0 to 0.6 over the given time. This runs only when the shade was
                // inactive, so a shade that is already visible keeps its alpha.
                DOTween.Kill(gameObject, false);
                DOTween.To(() => { return 0f; }, OnValueUpdated, 0.6f, time).SetTarget(gameObject);
            }
        }

        public void HideShade()
        {
            _shadeCounter--;

            // Without this clamp, extra HideShade calls could leave the counter below zero, and
            // the fade-out check for zero would then be missed.
            if (_shadeCounter < 0)
            {
                _shadeCounter = 0;
            }

            if (_shadeSpriteObject.activeInHierarchy == true && _shadeCounter==0)
            {
                DOTween.To(() => { return 0.6f; }, OnValueUpdated, 0f, 0.1f)
                    .OnComplete(DisableShade).
                    SetTarget(gameObject);
            }
        }

        private void DisableShade()
        {
            _shadeSpriteObject.SetActive(false);
        }

        private void OnValueUpdated(float value)
        {
            _shadeSprite.color = new Color(0f, 0f, 0f, value);
        }

        /// <summary>
        /// Returns whether the shade is active. As a side effect it calls HideShade when the shade
        /// is active and no Invoke of WaitingStopParticleSystem is pending.
        /// </summary>
        public bool IsBulletEffectActive()
        {
            bool val = _shadeSpriteObject.activeInHierarchy;
            if (val && !IsInvoking("WaitingStopParticleSystem"))
                HideShade();
            return val;
        }
    }
}
