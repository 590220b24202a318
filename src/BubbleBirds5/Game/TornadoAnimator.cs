/*
 * Animates the tornado, which uses three swallower slots, feather skeletons and a main Spine
 * skeleton. OnReInitAnimator picks a free swallower and loads it with the bird's rotations and
 * color. Each update plays Damage, and the params' HitCounter selects which feather drops and
 * which swallow stage plays. At HitCounter 1 a pulse loop starts that plays Idle_damaged every
 * _delayAnimPulse seconds. Destroying types stop the pulse and play Death. StopAnimation disables
 * the collider, force-stops busy swallowers and stops the pulse. The pulse coroutine is started
 * and stopped by its string name, so both calls must use the same name.
 */
using System.Collections;
using UnityEngine;
using Spine.Unity;
using CalveVel.Helpers;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.Model.Game.Birds;
using BubbleBirds5.Settings;
using static BubbleBirds5.Settings.GameplaySettings;
using Color = BubbleBirds5.Model.Game.Birds.Color;

namespace BubbleBirds5.Game
{
    public class TornadoAnimator : ElementAnimator
    {
        [SerializeField]
        private SkeletonAnimation[] _tornadoFeather;
        [SerializeField]
        private TornadoSwallower[] _tornadoSwallower;
        [SerializeField]
        private SkeletonAnimation _anim;

        /// <summary>
        /// Index of the swallower chosen by SetSwallowBird; SwallowBird later uses the same slot.
        /// </summary>
        private int _objIndex;
        /// <summary>
        /// Checked on every pulse tick; an update at HitCounter 1 sets it, and AnimationDeath
        /// clears it.
        /// </summary>
        private bool _isCanPlayPulse;

        [SerializeField]
        private float _delayAnimPulse = 2f;

        private ParamAnim _curParam = new ParamAnim();

        public class InitDataAnim
        {
            public float ContainerRotation;
            public float BirdRotation;
            public Color BirdColor;
        }

        public class ParamAnim : ElementAnimParams
        {
            /// <summary>
            /// The counter starts at GameConsts.TornadoHitCounter until parameters arrive with
            /// data.
            /// </summary>
            public int HitCounter = GameConsts.TornadoHitCounter;
        }

        public enum EventAnim
        {
            blowUpBird,
        }

        public override AnimSourceType SourceTypeAnim => AnimSourceType.common;

        public override void OnReInitAnimator(object data = null)
        {
            base.OnReInitAnimator(data);

            InitDataAnim initData = null;
            if (data != null)
            {
                initData = data as InitDataAnim;
            }
            SetSwallowBird(initData.ContainerRotation, initData.BirdRotation, initData.BirdColor);
            base.OnReInitAnimator(data);
        }
        public override void StartAnimation(int animationType, object data)
        {
            base.StartAnimation(animationType, data);
            if (data != null)
            {
                // Non-null data replaces the stored parameters; null data keeps the earlier ones.
                _curParam = data as ParamAnim;
            }
            AnimSubTypeDefault typeAnim = ConvertAnimType(animationType);

            switch (typeAnim)
            {
                case AnimSubTypeDefault.update:
                    SwallowBird();
                    break;
                case AnimSubTypeDefault.blowUp:
                case AnimSubTypeDefault.finalAnimation:
                case AnimSubTypeDefault.drop:
                case AnimSubTypeDefault.match:
                case AnimSubTypeDefault.fastDestroy:
                    AnimationDeath();
                    break;
                default:
                    CompleteAnimation();
                    break;
            }
        }

        public override void StopAnimation()
        {
            GetComponent<Collider2D>().enabled = false;
            // Assumes at least three swallowers; only slots that are still busy are force-stopped.
            for (int i = 0; i < 3; i++)
            {
                if (_tornadoSwallower[i].IsBusy == true)
                {
                    _tornadoSwallower[i].ForceStop();
                }
            }
            StopAnimationPulse();
            base.StopAnimation();
        }

        protected override void CompleteAnimation()
        {
            base.CompleteAnimation();
        }
        #region Animation Tornado
        private void SetSwallowBird(float containerRotation, float birdRotation, Color birdColor)
        {   
            // Takes the first swallower that is not busy; if all three are busy, _objIndex keeps
            // its previous value.
            for (int i = 0; i < 3; i++)
            {
                if (!_tornadoSwallower[i].IsBusy)
                {
                    _objIndex = i;
                    break;
                }
            }
            _tornadoSwallower[_objIndex].SetSwallowBird(containerRotation, birdRotation, birdColor);
        }

        private void SwallowBird()
        {
            AnimationHit();

            // The pulse loop first waits _delayAnimPulse, so _isCanPlayPulse, set below in the
            // same call, is already true at its first tick.
            if(_curParam.HitCounter == 1)
            {
                StartAnimationPulse();
            }
            
            // For example, HitCounter 2 with three feathers and three swallowers drops feather 2
            // and plays swallow stage 2 on the chosen swallower.
            if(_curParam.HitCounter < _tornadoFeather.Length)
            {
                AnimDropFeather(_tornadoFeather[_curParam.HitCounter]);
            }
            if( _curParam.HitCounter < _tornadoSwallower.Length)
            {
                _tornadoSwallower[_objIndex].SwallowBird(null, _curParam.HitCounter);
            }
            if(_curParam.HitCounter == 1)
            {
                _isCanPlayPulse = true;
            }
            CompleteAnimation();
        }

        private void AnimationHit()
        {
            _anim.PlayAnim("Damage");
        }

        private void AnimationDeath()
        {
            // At a count of zero or below, the last hit runs first and completes the step itself,
            // so the check further down skips a second completion.
            if(_curParam.HitCounter <= 0)
            {
                SwallowBird();
            }

            _isCanPlayPulse = false;
            StopAnimationPulse();
            _anim.PlayAnim("Death");
            // The death clip is started but not awaited; the step completes at once, unless the
            // last hit step above has already completed it.
            if(_curParam.HitCounter > 0)
            {
                EndAnimDeath();
            }
        }

        #endregion

        #region Animation End Unit
        
        private void EndAnimDeath()
        {
            CompleteAnimation();
        }
        #endregion

        #region Animation Pulse

        private void StartAnimationPulse()
        {
            StopAnimationPulse();
            // Stopping first and then starting by name keeps only one pulse loop running.
            StartCoroutine("RandomizeAnimPulse");
        }

        private void StopAnimationPulse()
        {
            StopCoroutine("RandomizeAnimPulse");
        }
        #endregion

        #region Animation Feather

        private void AnimDropFeather(SkeletonAnimation _animFeather)
        {
            if(_animFeather != null)
            {
                // The copy sits under a new root object, so it stays apart from the tornado while
                // its Damage clip plays; the original feather is hidden.
                GameObject temp = new GameObject("TemporaryFeather");
                temp.transform.SetParent(null);
                temp.transform.position = _animFeather.transform.position;

                SkeletonAnimation _newAnim = Instantiate(_animFeather, temp.transform);
                _newAnim.transform.localRotation = Quaternion.identity;
                _newAnim.transform.localScale = Vector3.one;
                _newAnim.transform.localPosition = Vector3.zero;

                _animFeather.gameObject.SetActive(false);

                // The copy's layer is raised by the Elements layer value from GameplaySettings.
                _newAnim.gameObject.SetLayer(_newAnim.gameObject.GetLayer() + GameplaySettings.Game.GetLayer(SpriteLayer.Elements, -1));
            
                _newAnim.PlayAnim("Damage", ()=>{
                    // The holder object, and with it the copy, is destroyed 0.05 seconds after the
                    // Damage clip ends.
                    Destroy(temp, 0.05f);
                });
            }
        }

        private IEnumerator RandomizeAnimPulse()
        {
            while (true)
            {
                // The wait comes before the check, so the first pulse plays one full delay after
                // the loop starts.
                yield return new WaitForSeconds(_delayAnimPulse);
                if(_isCanPlayPulse)
                {
                    _anim.PlayAnim("Idle_damaged");
                }
            }
        }
        #endregion
    }
}
