/*
 * Animator for a caged bird element. StartAnimation stores the BirdAnimParams and overwrites their
 * score with the cage bonus. On init or idle it applies the bird's color skin and enables the
 * Spine component. On destruction-like types it disables that component and plays a feather burst
 * effect in the bird's color. Every branch completes immediately, so callers never wait for the
 * effect.
 */
using BubbleBirds5.Model.Game;
using System.Collections;
using UnityEngine;
using Spine.Unity;
using System;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Game
{
    public class BirdCageAnimator : ElementAnimator
    {
        [SerializeField]
        private SkeletonAnimation _anim;
        [SerializeField]
        private BirdColorSkinSwith _skinSwith;

        private BirdColoredAnimator.BirdAnimParams _curParam = new BirdColoredAnimator.BirdAnimParams();

        public override void StartAnimation(int animationType, object data)
        {
            // With null data the previous params, including the last color, are reused.
            if (data != null)
                _curParam = data as BirdColoredAnimator.BirdAnimParams;
            // The score is set before the base stores the params, so any score the caller supplied
            // is replaced.
            _curParam.Score = ScoreConsts.CageBonus;
            base.StartAnimation(animationType, _curParam);

            switch (ConvertAnimType(animationType))
            {
                case AnimSubTypeDefault.init:
                case AnimSubTypeDefault.idle:
                    _skinSwith.SetSkin(_curParam.BirdColor);
                    _anim.enabled = true;
                    OnCompletedFX();
                    break;
                case AnimSubTypeDefault.blowUp:
                case AnimSubTypeDefault.finalAnimation:
                case AnimSubTypeDefault.match:
                case AnimSubTypeDefault.fastDestroy:
                    _anim.enabled = false;
                    // drop is not listed here, so it takes the default branch and the cage stays
                    // visible.
                    PlayFeatherAnimation();
                    OnCompletedFX();
                    break;
                default:
                    OnCompletedFX();
                    break;
            }
        }

        public override void StopAnimation()
        {
            // Disables the Spine component before the base fires the stop callback.
            _anim.enabled = false;
            base.StopAnimation();
        }

        private void PlayFeatherAnimation(System.Action callback = null)
        {
            var args = new System.Collections.Hashtable();
            args.Add("color", _curParam.BirdColor);
            Singleton<GameElementEffects>.Instance.PlayEffect(AnimationType.SimpleBirdBlowup, this.transform.position, callback, args);
        }

        private void OnCompletedFX()
        {
            CompleteAnimation();
        }
    }
}
