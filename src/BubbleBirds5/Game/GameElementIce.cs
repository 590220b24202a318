/*
 * Defines the ice bird element, whose Init fixes the type to BirdIce. Before each animation it
 * builds the animator's ice parameters from whatever data arrives and reports ice updates. On drop
 * it disables the chain, lock, cloud and sarcophagus modifiers. When a drop completes it returns
 * itself to the pool and reports a collected bird. ExpectColor can be changed only while the
 * transform-animation flag is false.
 */
using BubbleBirds5.Game;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Model.Game;
using BubbleBirds5.Model.Game.Birds;
using Game.GameElements.GameComponent;
using Game.GameElements.GameComponent.Interfaces.ComponentData;
using System.Collections.Generic;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using Color = BubbleBirds5.Model.Game.Birds.Color;

namespace BubbleBirds5.Game
{
    public class GameElementIce : GameElementAnimated
    {
        public Color ExpectColor { get; private set; }
        private bool _transformAnimStarted;

        /// <summary>
        /// The type is fixed here, so callers supply only position and modifiers.
        /// </summary>
        public void Init(GameBoardPoint elementCenter, Dictionary<GameComponentType, IComponentParams> modifiers)
        {
            base.Init(elementCenter, ElementType.BirdIce, modifiers);
        }

        public void SetExpectColor(Color newColor)
        {
            // Writes are ignored while _transformAnimStarted is true.
            if (!_transformAnimStarted)
            {
                ExpectColor = newColor;
            }
        }

        protected override void OnInitStartedAnim(int typeAnim, object data)
        {
            var animType = AnimatorBase.ConvertType<AnimSubTypeDefault>(typeAnim);
            // A fresh parameter object is the default, so null or unrecognised data still gives
            // the animator a valid object.
            var animatorData = new IceBirdAnimator.ParamAnim();
            if (data != null)
            {
                if (data is IceBirdAnimator.ParamAnim)
                {
                    // Data already of the ice type is forwarded as the same instance.
                    animatorData = data as IceBirdAnimator.ParamAnim;
                }
                else if (data is ElementAnimator.ElementAnimParams)
                {
                    animatorData.Score = (data as ElementAnimator.ElementAnimParams).Score;
                }
                else
                {
                    Debug.LogError("Data is not ElementAnimator.ElementAnimParams: " + animType);
                }
            }

            switch (animType)
            {
                case AnimSubTypeDefault.update:
                    GameEventManager.Instance.ReportBirdIceUpdate();
                    break;
                case AnimSubTypeDefault.drop:
                    SetModifiersState(new[] { GameComponentType.ChainLink, GameComponentType.ChainLock,
                        GameComponentType.Cloud, GameComponentType.Sarcophagus }, GameComponentState.Disabled);
                    break;
            }

            base.OnInitStartedAnim(typeAnim, animatorData);

            // The flag is cleared after every animation start, so ExpectColor becomes writable
            // again.
            _transformAnimStarted = false;
        }

        protected override void OnCompleteAnim(int typeAnim, object data)
        {
            base.OnCompleteAnim(typeAnim, data);
            var animType = AnimatorBase.ConvertType<AnimSubTypeDefault>(typeAnim);
            switch (animType)
            {
                case AnimSubTypeDefault.drop:
                    // The element returns to the pool before the collected event is reported.
                    GameObjectPool.Instance.ReturnToPool(this);
                    GameEventManager.Instance.ReportBirdCollected();
                    break;
            }
        }
    }
}
