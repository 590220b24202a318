/*
 * Drives an animal element on the board through its animations. On Start the animal joins the idle
 * randomizer's animal group. Init stores the subtype, initializes the base element and starts the
 * idle clip. Starting blowUp, finalAnimation, match, fastDestroy or drop marks the animal as
 * freed, which refuses every later animation request, takes it out of the idle randomizer and
 * reports the start to the game event manager. When blowUp, finalAnimation, drop or match
 * completes, the element goes back to the object pool, and Reset clears the freed mark so the
 * pooled object can be reused.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CalveVel.Helpers;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.SpineAnim;
using static BubbleBirds5.Model.Game.Animal;
using GameComponent = Game.GameElements.GameComponent;

namespace BubbleBirds5.Game
{
    public class GameElementAnimal : GameElementComplex
    {
        public AnimalType SubType { get; private set; }

        /// <summary>
        /// Set once a freeing animation starts and cleared only by Reset; while set,
        /// IsValidatePlayAnim rejects every animation type.
        /// </summary>
        private bool _isFreeAnimal;

        public void Start()
        {
            Singleton<RandomizeIdleManager>.Instance.RegisterAnimator(RandomizeIdleManager.TypeRandomGroup.animal, this);
        }

        private void OnDestroy()
        {
            UnRegisterRandomAnim();
        }

        /// <summary>
        /// SubType is stored before base.Init because OnInitAnimator reads it when it builds the
        /// animator parameters.
        /// </summary>
        public void Init(Model.Game.GameBoardPoint elementCenter, IEnumerable<Model.Game.GameBoardPoint> elementCoordinates, ElementType type, AnimalType subType, Dictionary<GameComponent.GameComponentType, GameComponent.Interfaces.ComponentData.IComponentParams> modifiers)
        {
            this.SubType = subType;
            base.Init(elementCenter, elementCoordinates, type, modifiers);
            StartAnim((int) AnimSubTypeDefault.idle);
        }

        protected override void OnInitAnimator(IAnimator anim, object data)
        {
            // The incoming data is ignored; the animator always gets a new parameter object with
            // this element's subtype and a reference to the element itself.
            base.OnInitAnimator(anim, new AnimalAnimator.ParamAnim()
            {
                SubType = SubType,
                CurrentAnimal = this
            });
        }

        protected override void OnInitStartedAnim(int typeAnim, object data)
        {
            AnimSubTypeDefault subType = AnimatorBase.ConvertType<AnimSubTypeDefault>(typeAnim);
            switch (subType)
            {
                case AnimSubTypeDefault.blowUp:
                case AnimSubTypeDefault.finalAnimation:
                case AnimSubTypeDefault.match:
                case AnimSubTypeDefault.fastDestroy:
                    _isFreeAnimal = true;
                    break;
                case AnimSubTypeDefault.drop:
                    _isFreeAnimal = true;
                    // Only a drop also disables the Cloud modifier; the other freeing types just
                    // set the flag.
                    SetModifierState(GameComponent.GameComponentType.Cloud, GameComponent.GameComponentState.Disabled);
                    break;
            }
            base.OnInitStartedAnim(typeAnim, data);
        }

        protected override void OnPreStartAnim(int typeAnim, bool withDelay = false)
        {
            
            AnimSubTypeDefault subType = AnimatorBase.ConvertType<AnimSubTypeDefault>(typeAnim);
            switch (subType)
            {
                case AnimSubTypeDefault.blowUp:
                case AnimSubTypeDefault.finalAnimation:
                case AnimSubTypeDefault.drop:
                case AnimSubTypeDefault.match:
                case AnimSubTypeDefault.fastDestroy:
                    // The layer is computed from a point 50 further along X than the element's
                    // center rather than from the center itself.
                    SetLayer(Center.X + 50, Center.Y);
                    // Leaving the idle randomizer here stops it from starting an idle clip on an
                    // animal that is being freed.
                    UnRegisterRandomAnim();
                    Singleton<GameEventManager>.Instance.ReportAnimalFreeAnimationStart();
                    break;
            }

            base.OnPreStartAnim(typeAnim, withDelay);
        }

        public override bool IsValidatePlayAnim(int typeAnim, object data = null)
        {
            if (_isFreeAnimal)
            {
                return false;
            }
            return base.IsValidatePlayAnim(typeAnim, data);
        }

        protected override void OnCompleteAnim(int typeAnim, object data)
        {
            AnimSubTypeDefault subType = AnimatorBase.ConvertType<AnimSubTypeDefault>(typeAnim);
            switch (subType)
            {
                case AnimSubTypeDefault.blowUp:
                case AnimSubTypeDefault.finalAnimation:
                case AnimSubTypeDefault.drop:
                case AnimSubTypeDefault.match:
                    // fastDestroy is not in this list, so completing it does not return the
                    // element to the pool here.
                    DestroySelf();
                    break;
            }

            base.OnCompleteAnim(typeAnim, data);
        }

        private void UnRegisterRandomAnim()
        {
            // Exist is checked first so that OnDestroy does not touch the manager when no instance
            // exists.
            if (Singleton<RandomizeIdleManager>.Exist)
            {
                Singleton<RandomizeIdleManager>.Instance.UnRegisterAnimator(this);
            }
        }

        public override void Reset()
        {
            // The flag is cleared before base.Reset so that a reused pooled element accepts
            // animations again.
            _isFreeAnimal = false;
            base.Reset();
        }

        private void DestroySelf()
        {
            Singleton<GameObjectPool>.Instance.ReturnToPool(this, false);
        }
    }

}
