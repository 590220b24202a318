/*
 * Defines the lightning bird, which blinks on a schedule and blocks its idle animation once
 * destruction begins. Init sets up blinking that plays the eleblink animation. Any destroy-type
 * animation, whether waiting, starting or completing, sets a flag that afterwards rejects idle.
 * Starting a destroy animation reports an electric blow-up and hands the element to a drop parent.
 * Element parameters are converted into lightning parameters that record whether the bird is
 * locked in a sarcophagus.
 */
using BubbleBirds5.GlobalEvents;
using Game.GameElements.GameComponent;
using Game.GameElements.GameComponent.Interfaces.ComponentData;
using System.Collections.Generic;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Game
{
    public sealed class GameElementLightning : GameElementBlinking
    {
        private bool _isPlayBlowUp;
        
        public override void Init(Model.Game.GameBoardPoint elementCenter, ElementType type, Dictionary<GameComponentType, IComponentParams> modifiers)
        {
            base.Init(elementCenter, type, modifiers);
            // With chance 85 the blink loop passes on 86 of 100 rolls, and a period of 5 plus a
            // random 5 gives waits of 5 to 9 seconds.
            InitAnimation(85, 5, 5, PlayBlinkAnimation);
        }

        public override bool IsValidatePlayAnim(int typeAnim, object data = null)
        {
            var animType = AnimatorBase.ConvertType<AnimSubTypeDefault>(typeAnim);
            switch (animType)
            {
                case AnimSubTypeDefault.idle:
                    // Idle is refused once a destroy animation has begun; other types go to the
                    // base check.
                    return !_isPlayBlowUp;
            }
            return base.IsValidatePlayAnim(typeAnim, data);
        }

        protected override void OnInitStartedAnim(int typeAnim, object data = null)
        {
            // The flag is set first, so an idle request during this start is already blocked.
            CheckAnimationBlock(typeAnim);

            var animType = AnimatorBase.ConvertType<AnimSubTypeDefault>(typeAnim);
            switch (animType)
            {
                case AnimSubTypeDefault.blowUp:
                case AnimSubTypeDefault.finalAnimation:
                case AnimSubTypeDefault.match:
                case AnimSubTypeDefault.fastDestroy:
                    GameEventManager.Instance.ReportElectricBlowup();
                    GameUtils.Instance.SetDropParent(this);
                    break;
                case AnimSubTypeDefault.drop:
                    SetModifiersState(new[] { GameComponentType.ChainLink, GameComponentType.ChainLock, GameComponentType.Cloud }, GameComponentState.Disabled);
                    break;
            }

            object resultData = null;
            ElementAnimator.ElementAnimParams lightningParam = data as ElementAnimator.ElementAnimParams;
            if (lightningParam != null)
            {
                // Type is read before the modifiers below are disabled, so LockedInSarcophagus
                // records whether a closed sarcophagus was active at this moment.
                resultData = new LightningBirdAnimator.ParamAnim { Score = lightningParam.Score, LockedInSarcophagus = Type == ElementType.BirdMetal };
                // With element params, all four modifiers are disabled whatever the animation
                // type.
                SetModifiersState(new[] { GameComponentType.ChainLink, GameComponentType.ChainLock, GameComponentType.Sarcophagus, GameComponentType.Cloud },
                GameComponentState.Disabled);
            }
            else
            {
                // Other data, including lightning parameters, passes through unchanged.
                resultData = data;
            }
            base.OnInitStartedAnim(typeAnim, resultData);
        }

        protected override void OnCompleteAnim(int typeAnim, object data)
        {
            CheckAnimationBlock(typeAnim);
            base.OnCompleteAnim(typeAnim, data);
        }

        protected override void WaitAnimStart(int typeAnim, object data)
        {
            // Sets the flag while an animation is waiting to start; the base is not called here.
            CheckAnimationBlock(typeAnim);
        }

        void CheckAnimationBlock(int typeAnim)
        {
            var animType = AnimatorBase.ConvertType<AnimSubTypeDefault>(typeAnim);
            switch (animType)
            {
                case AnimSubTypeDefault.blowUp:
                case AnimSubTypeDefault.finalAnimation:
                case AnimSubTypeDefault.match:
                case AnimSubTypeDefault.fastDestroy:
                    // Only these four destroy-type animations set the flag; idle, drop and the
                    // rest leave it as it is.
                    _isPlayBlowUp = true;
                    break;
            }
        }

        void PlayBlinkAnimation()
        {
            StartAnim((int)AnimSubTypeDefault.eleblink);
        }
    }
}
