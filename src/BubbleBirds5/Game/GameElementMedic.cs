/*
 * Medic bird element: a coloured element that carries a Power value and hands it to the shot
 * counter as extra birds when its match or fast-destroy animation ends. Color and Power are copied
 * into one reused animator parameter object each time OnInitStartedAnim runs, so SetPower and
 * SetBirdColor should be called before the animations that must show them. A completed match runs
 * the optional FreeCompleteAction callback and then returns the element to the pool.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.Model.Game;
using Game.GameElements.GameComponent;
using Game.GameElements.GameComponent.Interfaces.ComponentData;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using Color = BubbleBirds5.Model.Game.Birds.Color;
using static BubbleBirds5.Game.AnimatorBase;

namespace BubbleBirds5.Game
{
    public class GameElementMedic : GameElementColored
    {
        /// <summary>
        /// Optional callback run with this element just before it goes back to the pool after a
        /// match; Init clears it so a pooled instance never keeps a callback from its previous use.
        /// </summary>
        public Action<GameElementBase> FreeCompleteAction;

        /// <summary>
        /// Reused across animations; replaced when a caller passes its own
        /// MedicBirdAnimator.ParamAnim, which then also receives Color and Power.
        /// </summary>
        private MedicBirdAnimator.ParamAnim _animData = new MedicBirdAnimator.ParamAnim();

        public int Power { get; private set; }

        public override void Init(GameBoardPoint elementCenter, ElementType type,
            Dictionary<GameComponentType, IComponentParams> modifiers)
        {
            base.Init(elementCenter, type, modifiers);
            FreeCompleteAction = null;
        }

        public void SetPower(int power)
        {
            Power = power;
        }

        public void SetBirdColor(Color birdColor)
        {
            Color = birdColor;
            // Restarts animation type 0 after changing Color; OnInitStartedAnim copies Color into
            // the params it passes to the base.
            StartAnim(0, null);
        }

        protected override void OnInitStartedAnim(int typeAnim, object data = null)
        {
            var animType = ConvertType<AnimSubTypeDefault>(typeAnim);
            if (data != null && data is MedicBirdAnimator.ParamAnim)
            {
                _animData = data as MedicBirdAnimator.ParamAnim;
            }

            _animData.ColorBird = Color;
            _animData.Power = Power;
            switch (animType)
            {
                case AnimSubTypeDefault.drop:
                    // A dropping medic no longer takes part in chains or clouds, so those
                    // modifiers are turned off before the base starts the drop.
                    SetModifiersState(new[] {GameComponentType.ChainLink, GameComponentType.ChainLock, GameComponentType.Cloud},
                        GameComponentState.Disabled);
                    break;
            }

            base.OnInitStartedAnim(typeAnim, _animData);
        }

        protected override void OnPlayAnim(int typeAnim, object data)
        {
            base.OnPlayAnim(typeAnim, data);
            var animType = ConvertType<AnimSubTypeDefault>(typeAnim);
            switch (animType)
            {
                case AnimSubTypeDefault.match:
                case AnimSubTypeDefault.fastDestroy:
                    // Both removal animations reparent the element through SetDropParent as soon
                    // as they begin playing.
                    Singleton<GameUtils>.Instance.SetDropParent(this);
                    break;
            }
        }

        protected override void OnCompleteAnim(int typeAnim, object data)
        {
            base.OnCompleteAnim(typeAnim, data);
            var animType = ConvertType<AnimSubTypeDefault>(typeAnim);
            switch (animType)
            {
                case AnimSubTypeDefault.match:
                    // A match adds Power extra birds and then frees the element; fast-destroy adds
                    // the same birds but does not return the element to the pool here.
                    Singleton<ShotCounter>.Instance.ApplyExtraBirds(Power, false);
                    DestroySelf();
                    break;
                case AnimSubTypeDefault.fastDestroy:
                    Singleton<ShotCounter>.Instance.ApplyExtraBirds(Power, false);
                    break;
            }
        }

        private void DestroySelf()
        {
            if (FreeCompleteAction != null)
                FreeCompleteAction(this);
            Singleton<GameObjectPool>.Instance.ReturnToPool(this);
        }
    }
}
