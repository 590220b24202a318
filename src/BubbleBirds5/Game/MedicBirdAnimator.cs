/*
 * Animates the medic bird. Init sets the skin to the bird's color, enables the idle animation and
 * completes. FinalAnimation and drop hide the object, play a blow-up effect tinted with the bird's
 * color and complete at once. BlowUp, match and fastDestroy fly the bird to the shot counter label
 * with DOTween, shrink it near the end and complete when the move ends.
 */
using System;
using System.Collections;
using UnityEngine;
using DG.Tweening;
using CalveVel.Helpers;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.SpineAnim;
using Color = BubbleBirds5.Model.Game.Birds.Color;
using Random = UnityEngine.Random;

namespace BubbleBirds5.Game
{
    public class MedicBirdAnimator : AnimatorBase
    {
        [SerializeField]
        private AnimationType _typeBlowUpFX;
        [SerializeField]
        private BirdColorSkinSwith _skinSwith;
        [SerializeField]
        private SpineAnimManager _animIdle;

        /// <summary>
        /// These defaults, with an Undefined color, apply until StartAnimation receives data.
        /// </summary>
        private ParamAnim curParam = new ParamAnim();

        public class ParamAnim
        {
            public int Power;
            public Color ColorBird = Color.Undefined;
        }

        public override AnimSourceType SourceTypeAnim => AnimSourceType.common;

        public AnimSubTypeDefault ConvertAnimType(int typeAnim)
        {
            return ConvertType<AnimSubTypeDefault>(typeAnim);
        }

        public override void OnInitAnimator(object data = null)
        {

        }

        public override void OnReInitAnimator(object data = null)
        {
            base.OnReInitAnimator(data);

        }

        public override void StartAnimation(int animationType, object data)
        {
            base.StartAnimation(animationType, data);
            if (data != null)
            {
                // Non-null data replaces the stored parameters; null data keeps the earlier ones.
                curParam = data as ParamAnim;
            }

            AnimSubTypeDefault aType = ConvertAnimType(animationType);
            switch (aType)
            {
                case AnimSubTypeDefault.init:
                    _skinSwith.SetSkin(curParam.ColorBird);
                    _animIdle.enabled = true;
                    CompleteAnimation();
                    break;
                case AnimSubTypeDefault.finalAnimation:
                case AnimSubTypeDefault.drop:
                    PlayDestroyAnim();
                    
                    CompleteAnimation();
                    break;
                case AnimSubTypeDefault.blowUp:
                case AnimSubTypeDefault.match:
                case AnimSubTypeDefault.fastDestroy:
                    PlayFreeAnimation();
                    break;
                default:
                    CompleteAnimation();
                    break;
            }
        }

        public override void StopAnimation()
        {
            base.StopAnimation();
        }
        protected override void CompleteAnimation()
        {
            base.CompleteAnimation();
        }
        private void PlayFreeAnimation()
        {
            _animIdle.enabled = false;
            // Moves the bird 20 units toward negative Z, giving it a different depth from the
            // board elements during the flight.
            gameObject.transform.position += new Vector3(0, 0, -20f);
            gameObject.transform.parent = transform.parent;
            Vector2 moveTo = Singleton<ShotCounter>.Instance.CountLabelPosition.position;

            // The time scales with the distance to the label, including the Z offset, by a factor
            // of 0.3 to 0.4, and is divided by 1.5 times the label's distance from the origin. For
            // example, a bird at (0,-5,-20) and a label at (0,10) are 25 apart; with a factor of
            // 0.3 that gives 7.5, divided by 15, which is 0.5 seconds.
            float time = Vector3.Distance(gameObject.transform.position, moveTo) * (0.2f + Random.Range(0.1f, 0.2f));
            time /= 1.5f * Vector3.Distance(Vector3.zero, moveTo);
            Transform tr = transform;
            // The step completes only when the move tween ends.
            tr.DOMove(new Vector3(moveTo.x, moveTo.y, tr.position.z), time).OnComplete(CompleteAnimation);
            // Shrinks X and Y to 0.3 over the last quarter of the flight and keeps Z scale
            // unchanged.
            tr.DOScale(new Vector3(0.3f, 0.3f, tr.localScale.z), time * 0.25f).SetDelay(time * 0.75f);
        }

        private void PlayDestroyAnim()
        {
            gameObject.SetActive(false);
            Hashtable modifiers = new Hashtable();
            // The bird's color is passed to the effect under the key "color".
            modifiers.Add("color", curParam.ColorBird);
            Singleton<GameElementEffects>.Instance.PlayEffect(_typeBlowUpFX, transform.position, null, modifiers);
        }

    }
}
