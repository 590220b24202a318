/*
 * Animator for a plain colored bird. StartAnimation records the params. On init or idle it makes
 * the matching color variant visible through BirdColorSwitch and enables its Spine animation. On
 * destruction-like types it deactivates the variant's object and plays a feather burst in the
 * bird's color. Every branch completes immediately, and StopAnimation disables the current
 * variant's Spine component before the base stop handling.
 */
using System.Collections;
using UnityEngine;
using BubbleBirds5.Model.Game;
using BubbleBirds5.SpineAnim;
using System;
using Spine.Unity;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Game
{
    public class BirdColoredAnimator : ElementAnimator
    {
        public class BirdAnimParams : ElementAnimParams
        {
            public Model.Game.Birds.Color BirdColor = Model.Game.Birds.Color.Blue;

            public bool IsBossLevel;
            public Transform EndDamagePoint;
        }

        [SerializeField]
        private BirdColorSwitch _birdSwith;

        private Action<GameElementBase> _storedCallback;
        private BirdColorData _curBirdData;

        private Model.Game.Birds.Color _color = Model.Game.Birds.Color.Blue;

        private BirdAnimParams _curParam = new BirdAnimParams();

        public override void StartAnimation(int animationType, object data)
        {
            // The base receives the caller's data before _curParam is updated, so the play
            // callback sees exactly what was passed.
            base.StartAnimation(animationType, data);
            if (data != null)
                _curParam = data as BirdAnimParams;

            switch (ConvertAnimType(animationType))
            {
                case AnimSubTypeDefault.init:
                case AnimSubTypeDefault.idle:
                    // _curParam is null here when data was not a BirdAnimParams, and then the
                    // color is left unchanged.
                    if (_curParam != null)
                        SetColorBird(_curParam.BirdColor);
                    if (_curBirdData != null)
                        _curBirdData.animation.enabled = true;
                    OnCompletedFX();
                    break;
                case AnimSubTypeDefault.blowUp:
                case AnimSubTypeDefault.finalAnimation:
                case AnimSubTypeDefault.match:
                case AnimSubTypeDefault.fastDestroy:
                    if (_curBirdData != null)
                        _curBirdData.IsActive = false;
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
            // Nothing is disabled until an init or idle request has selected a variant.
            if (_curBirdData != null)
                _curBirdData.animation.enabled = false;
            base.StopAnimation();
        }

        private void PlayFeatherAnimation(System.Action callback = null)
        {
            var args = new System.Collections.Hashtable();
            args.Add("color", _curParam.BirdColor);
            Singleton<GameElementEffects>.Instance.PlayEffect(AnimationType.SimpleBirdBlowup, this.transform.position, callback, args);
        }

        private void SetColorBird(Model.Game.Birds.Color color)
        {
            // Stores null when no variant matches, so later enable and disable steps are skipped.
            _curBirdData = _birdSwith.SwithColor(color);
        }

        private void OnCompletedFX()
        {
            CompleteAnimation();
        }
    }
}
