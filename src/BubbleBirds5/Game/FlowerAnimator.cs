/*
 * Drives the look of a flower element through Spine skins and a particle effect, reacting to each
 * animation request by type. Init and idle show the skin picked by the current flower type and
 * bird colour. Match-like requests announce the match through a global event and hide the flower.
 * Drop and final requests swap the flower for a coloured blow-up effect. Every branch reports
 * completion at once instead of waiting for playback.
 */
using System;
using BubbleBirds5.BonusLocation.Logic;
using BubbleBirds5.Model.Game.Birds;
using BubbleBirds5.Settings;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using static BubbleBirds5.GlobalEvents.GE_BonusLocation;
using System.Collections;
using Game.GameElements.GameComponent;
using Spine;
using Spine.Unity;
using BubbleBirds5.GlobalEvents;
using Color = BubbleBirds5.Model.Game.Birds.Color;
    
namespace BubbleBirds5.Game
{
    public class FlowerAnimator : AnimatorBase
    {
        [SerializeField]
        private GameElementSkinSwitcher _skinSwitcher;

        private ParamAnim _curParam = new ParamAnim();
        public override AnimSourceType SourceTypeAnim
        {
            get { return AnimSourceType.common; }
        }

        /// <summary>
        /// Arrives through the data argument and holds the element reported in match events and the
        /// colour used for the skin and blow-up effect.
        /// </summary>
        public class ParamAnim
        {
            public GameElementBase GameElement;
            public Color ColorBird = Color.Undefined;
        }

        private AnimSubTypeDefault ConvertAnimType(int typeAnim)
        {
            return ConvertType<AnimSubTypeDefault>(typeAnim);
        }

        public override void OnInitAnimator(object data = null)
        {

        }

        public override void StartAnimation(int animationType, object data)
        {
            base.StartAnimation(animationType, data);
            // Null data keeps the parameters of the previous call, so a later request without data
            // still has an element and a colour.
            if (data != null)
            {
                _curParam = data as ParamAnim;
            }

            AnimSubTypeDefault type = ConvertAnimType(animationType);
            switch (type)
            {
                case AnimSubTypeDefault.init:
                case AnimSubTypeDefault.idle:
                    _skinSwitcher.gameObject.SetActive(true);
                    // The flower type's integer value minus one picks the skin index, so a value
                    // of 1 selects the first skeleton and effect. SetSkin has to run before
                    // SetAnimationEnable, which uses the Animation that SetSkin assigns.
                    _skinSwitcher.SetSkin((int) PermanentSingleton<BonusLocationController>.Instance.Data.CurrentFlowerType - 1);
                    _skinSwitcher.SetColor(_curParam.ColorBird);

                    SetAnimationEnable(true);
                    CompleteAnimation();
                    break;
                case AnimSubTypeDefault.blowUp:
                case AnimSubTypeDefault.match:
                case AnimSubTypeDefault.fastDestroy:
                    BonusResourceMatchAnimStart eventAnim = new BonusResourceMatchAnimStart();
				    eventAnim.Flower = _curParam.GameElement;
                    GEvents.Report(eventAnim);
                    _skinSwitcher.gameObject.SetActive(false);
                    CompleteAnimation();
                    break;
                case AnimSubTypeDefault.finalAnimation:
                case AnimSubTypeDefault.drop:
                {
                    PlayFeatherAnimation();
                    CompleteAnimation();
                }
                    break;
                default:
                    CompleteAnimation();
                    break;
            }
        }

        private void SetAnimationEnable(bool value)
        {
            // Enabling subscribes and disabling unsubscribes, so a hidden flower stops reacting to
            // Spine start events.
            _skinSwitcher.Animation.enabled = value;
            if (value)
            {
                _skinSwitcher.Animation.state.Start += OnStartAnimation;
            }
            else
            {
                _skinSwitcher.Animation.state.Start -= OnStartAnimation;
            }
        }

        private void OnStartAnimation(TrackEntry trackEntry)
        {
            // Only the start of the "Idle_1" animation plays the particle effect of the current
            // skin.
            if (trackEntry.Animation.Name == "Idle_1")
            {
                _skinSwitcher.Effect.Play(true);
            }
        }

        private void PlayFeatherAnimation(System.Action callback = null)
        {
            SetAnimationEnable(false);
            _skinSwitcher.gameObject.SetActive(false);
            Hashtable animParams = new Hashtable {{"color", _curParam.ColorBird}};
            // The callback is null here and StartAnimation calls CompleteAnimation right after, so
            // completion does not wait for the effect. The colour reaches the effect under the
            // "color" key.
            Singleton<GameElementEffects>.Instance.PlayEffect(AnimationType.SimpleBirdBlowup, transform.position, callback, animParams);
        }
    }
}
