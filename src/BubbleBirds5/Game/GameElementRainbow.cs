/*
 * Rainbow bird that records the element it hit and, for coloured birds and X7 bosses, the colour
 * it should take on, flagging ShouldUpdate for other code. When an animation starts it copies the
 * score from whichever known parameter type arrives into its own reused RainbowAnimator params,
 * and reports a rainbow power-up match for blow-up, match and final animations.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.Model.Game;
using BubbleBirds5.Model.Game.Birds;
using Game.GameElements.GameComponent;
using Game.GameElements.GameComponent.Interfaces.ComponentData;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using Color = BubbleBirds5.Model.Game.Birds.Color;
using static BubbleBirds5.Game.AnimatorBase;

namespace BubbleBirds5.Game
{
    public class GameElementRainbow : GameElementAnimated
    {
        public GameElementBase HitElement { get; private set; }
        public Color ExpectColor { get; private set; }

        /// <summary>
        /// Set true by SetHitElement for colour-bearing hits; nothing in this class clears it.
        /// </summary>
        public bool ShouldUpdate;

        private readonly RainbowAnimator.ParamAnim _curAnimParam = new RainbowAnimator.ParamAnim();

        public void Init(GameBoardPoint elementCenter, GameElementBase hitElement, Dictionary<GameComponentType, IComponentParams> modifiers = null)
        {
            base.Init(elementCenter, ElementType.BirdRainbow, modifiers);
            SetHitElement(hitElement);
        }

        public void SetHitElement(GameElementBase hitElement)
        {
            // A null hit keeps the previous HitElement; a hit of any other type replaces
            // HitElement but leaves ExpectColor and ShouldUpdate as they were.
            if (hitElement != null)
            {
                HitElement = hitElement;
                if (HitElement.Type == ElementType.BirdColored)
                {
                    ExpectColor = (HitElement as GameElementColored).Color;
                    ShouldUpdate = true;
                }

                if (HitElement.Type ==  ElementType.BossX7)
                {
                    ExpectColor = (HitElement as GameElementBoss).Color;
                    ShouldUpdate = true;
                }
            }
        }

        protected override void OnInitStartedAnim(int typeAnim, object data = null)
        {
            if (data != null)
            {
                if (data is BirdColoredAnimator.BirdAnimParams)
                {
                    _curAnimParam.Score = (data as BirdColoredAnimator.BirdAnimParams).Score;
                }
                else if(data is ElementAnimator.ElementAnimParams)
                {
                    _curAnimParam.Score = (data as ElementAnimator.ElementAnimParams).Score;
                }
                else
                {
                    // Unrecognised data keeps the score from the previous animation, since
                    // _curAnimParam is reused.
                    Debug.LogError("Data is not BirdColoredAnimator.ParamAnim");
                }
            }

            var animType = ConvertType<AnimSubTypeDefault>(typeAnim);
            switch (animType)
            {
                case AnimSubTypeDefault.blowUp:
                case AnimSubTypeDefault.match:
                case AnimSubTypeDefault.finalAnimation:
                    Singleton<GameEventManager>.Instance.ReportPowerupMatch(BulletType.TypeRainbow);
                    break;
            }

            // The base always receives _curAnimParam, never the caller's data object.
            base.OnInitStartedAnim(typeAnim, _curAnimParam);
        }
    }
}
