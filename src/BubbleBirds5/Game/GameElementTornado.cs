/*
 * Tornado element that survives a fixed number of update hits, counting HitCounter down from
 * GameConsts.TornadoHitCounter each time an update animation starts and blowing up the birds
 * around its centre when an update completes with the count at zero or below. Removal animations
 * disable its collider and modifiers and turn off automatic pooling, so OnCompleteAnim returns it
 * to the pool itself with a delay and reports it collected.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.Model.Game;
using DG.Tweening;
using Game.GameElements.GameComponent;
using Game.GameElements.GameComponent.Interfaces.ComponentData;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using Random = System.Random;
using static BubbleBirds5.Game.AnimatorBase;

namespace BubbleBirds5.Game
{
    public class GameElementTornado : GameElementAnimated
    {
        public int HitCounter { get; private set; }

        public override void Init(GameBoardPoint elementCenter, ElementType type,
            Dictionary<GameComponentType, IComponentParams> modifiers)
        {
            base.Init(elementCenter, type, modifiers);
            // Reset on every Init so a pooled tornado starts again with a full count.
            HitCounter = GameConsts.TornadoHitCounter;
        }

        protected override void OnCompleteAnim(int typeAnim, object data)
        {
            base.OnCompleteAnim(typeAnim, data);
            var animType = ConvertType<AnimSubTypeDefault>(typeAnim);
            switch (animType)
            {
                case AnimSubTypeDefault.update:
                    // Example: starting at 3, the third update start sets HitCounter to 0, and
                    // that update's completion blows up the birds at Center.
                    if (HitCounter <= 0)
                    {
                        Singleton<GameBoardManager>.Instance.SetBlowupBirds(Center, true);
                    }
                    break;
                case AnimSubTypeDefault.blowUp:
                case AnimSubTypeDefault.finalAnimation:
                case AnimSubTypeDefault.drop:
                case AnimSubTypeDefault.match:
                    // Manual return with the arguments true and 2f, needed because
                    // IsAutoReturnToPool was cleared when the animation started.
                    Singleton<GameObjectPool>.Instance.ReturnToPool(this, true, 2f);
                    Singleton<GameEventManager>.Instance.ReportBirdCollected();
                    break;
            }
        }

        protected override void OnInitStartedAnim(int typeAnim, object data)
        {
            // Fresh params for every start, so a score never carries over from an earlier
            // animation.
            TornadoAnimator.ParamAnim animData = new TornadoAnimator.ParamAnim();
            if (data != null)
            {
                if (data is BirdColoredAnimator.BirdAnimParams)
                {
                    animData.Score = (data as BirdColoredAnimator.BirdAnimParams).Score;
                }
                else if(data is ElementAnimator.ElementAnimParams)
                {
                    animData.Score = (data as ElementAnimator.ElementAnimParams).Score;
                }
                else
                {
                    Debug.LogError("Data is not BirdColoredAnimator.ParamAnim");
                }
            }

            var animType = ConvertType<AnimSubTypeDefault>(typeAnim);
            switch (animType)
            {
                case AnimSubTypeDefault.blowUp:
                case AnimSubTypeDefault.finalAnimation:
                case AnimSubTypeDefault.drop:
                case AnimSubTypeDefault.match:
                case AnimSubTypeDefault.fastDestroy:
                    (gameObject.GetComponent<Collider2D>()).enabled = false;
                    SetModifiersState(new[] {GameComponentType.ChainLink, GameComponentType.ChainLock, GameComponentType.Cloud},
                        GameComponentState.Disabled);
                    IsAutoReturnToPool = false;
                    break;
                case AnimSubTypeDefault.update:
                    Singleton<GameEventManager>.Instance.ReportTornadoUpdate();
                    // Decremented before the params are sent, so the animator receives the count
                    // remaining after this hit.
                    HitCounter -= 1;
                    animData.HitCounter = HitCounter;
                    break;
            }

            base.OnInitStartedAnim(typeAnim, animData);
        }

        public void StopAndDestroy()
        {
            StopAnim();
        }
    }
}
