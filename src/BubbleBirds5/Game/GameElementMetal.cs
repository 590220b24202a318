/*
 * Metal element that reacts to two animation phases: when a drop starts it disables its
 * chain-link, chain-lock and cloud modifiers, and when its final animation completes it returns to
 * the object pool and reports one collected bird. Other animation types pass straight through to
 * the base class.
 */
using BubbleBirds5.Model.Game;
using BubbleBirds5.Model.Game.Birds;
using BubbleBirds5.SpineAnim;
using DG.Tweening;
using Game.GameElements.GameComponent;
using Game.GameElements.GameComponent.Interfaces.ComponentData;
using Spine.Unity;
using UnityEngine;
using CalveVel.Helpers;
using CalveVel.Helpers.Singleton;
using Color = BubbleBirds5.Model.Game.Birds.Color;
using static BubbleBirds5.Game.AnimatorBase;

namespace BubbleBirds5.Game
{
    public class GameElementMetal : GameElementAnimated
    {
        protected override void OnInitStartedAnim(int typeAnim, object data)
        {
            var animType = ConvertType<AnimSubTypeDefault>(typeAnim);
            switch (animType)
            {
                case AnimSubTypeDefault.drop:
                    // Switched off before the base starts the drop, so the falling metal is no
                    // longer held by chains or cloud.
                    SetModifiersState(new[] {GameComponentType.ChainLink, GameComponentType.ChainLock, GameComponentType.Cloud},
                        GameComponentState.Disabled);
                    break;
            }

            base.OnInitStartedAnim(typeAnim, data);
        }

        protected override void OnCompleteAnim(int typeAnim, object data)
        {
            base.OnCompleteAnim(typeAnim, data);
            var animType = ConvertType<AnimSubTypeDefault>(typeAnim);
            switch (animType)
            {
                case AnimSubTypeDefault.finalAnimation:
                    // The base completion runs first; the element is pooled before the collection
                    // is reported.
                    Singleton<GameObjectPool>.Instance.ReturnToPool(this);

                    Singleton<GameEventManager>.Instance.ReportBirdCollected();
                    break;
            }
        }
    }
}
