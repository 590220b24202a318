/*
 * Shows a sarcophagus overlay on an element and flips it between open and closed each time
 * GameEventManager raises LevelProceedAction. The flip happens only while the component is Active
 * and the parent element is in its Default state. Init reads the starting open flag from
 * SarcophagusParams and applies the state through SetState. Going Active shows the container,
 * subscribes once and plays the opening or closing animation with its sound. Leaving Active plays
 * the break sound and destroy effect and unsubscribes. Reset, OnDisable and the handler itself
 * also unsubscribe.
 */
using Game.GameElements.GameComponent;
using Game.GameElements.GameComponent.Interfaces;
using Game.GameElements.GameComponent.Sarcophagus;
using Spine.Unity;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.Game;
using BubbleBirds5.Controller;
using Game.GameElements.GameComponent.Interfaces.ComponentData;
using UnityEngine.Serialization;
using GameplaySettings = BubbleBirds5.Settings.GameplaySettings;

namespace Game.GameElements.GameElement.Components
{
   public class SarcophagusComponent : GameComponentBase
   {
      [SerializeField] private GameObject _sarcophagusContainer;
      [SerializeField] private SkeletonRenderer _sarcophagusBack;
      [SerializeField] private SkeletonAnimation _sarcophagusAnimation;

      [SerializeField] private GameElementBase _parentElement;
      private bool _isOpen;

      public bool IsOpened
      {
         get { return _isOpen; }
         private set { _isOpen = value; }
      }

      public override void Init(GameComponentType cType, GameComponentState initialState, IComponentParams componentParams)
      {
         Reset();
         base.Init(cType, initialState, componentParams);
         // componentParams must be a SarcophagusParams: another type throws InvalidCastException,
         // and null throws NullReferenceException.
         _isOpen = ((SarcophagusParams)componentParams).InitialState;
         // SetState is used instead of ChangeState because Reset has just set State to None, and
         // ChangeState would skip an initialState equal to it.
         SetState(initialState);
      }

      public override void ChangeState(GameComponentState newState)
      {
         if (newState == State) { return; }
         SetState(newState);
      }

      private void SetState(GameComponentState newState)
      {
         State = newState;
         _sarcophagusContainer.SetActive(State == GameComponentState.Active);
         if (State == GameComponentState.Active)
         {
            // Removing before adding keeps a single subscription, even when SetState runs with
            // Active more than once.
            Singleton<GameEventManager>.Instance.LevelProceedAction -= UpdateSarcophagus;
            Singleton<GameEventManager>.Instance.LevelProceedAction += UpdateSarcophagus;
            PlaySarcophagusAnimation();
         }
         else
         {
            OnDestroySarcophag();
         }
         SendEventChangeState(State == GameComponentState.Active);
      }

      private void OnDestroySarcophag()
      {
         PermanentSingleton<AudioManager>.Instance.PlayEffect(AudioManager.ClipType.SarcophagusBreak, 1.0f, 1.0f);
         Singleton<GameElementEffects>.Instance.PlayEffect(AnimationType.SarcophagusDestroy, this.transform.position, null, null, null, SortOrder);
         Singleton<GameEventManager>.Instance.LevelProceedAction -= UpdateSarcophagus;
         if (!_sarcophagusContainer.activeInHierarchy)
         {
            _sarcophagusContainer.SetActive(false);
         }
      }

      private void UpdateSarcophagus()
      {
         if (State == GameComponentState.Active)
         {
            // Toggles only while the parent element's state is Default.
            if (_parentElement.State == ElementState.Default)
            {
               // The flag flips before the animation, so a closed sarcophagus plays "opening" with
               // the open sound.
               IsOpened = !IsOpened;
               PlaySarcophagusAnimation();
            }
         }
         else
         {
            // A call that arrives after the component has left Active only unsubscribes the
            // handler.
            Singleton<GameEventManager>.Instance.LevelProceedAction -= UpdateSarcophagus;
         }
      }

      public override void SetLayer(int val)
      {
         base.SetLayer(val);
         // The back renderer is one layer below val; the animated front gets val plus an offset
         // from GameplaySettings, built from the centre offsets with SarcophagLayerOffset.
         _sarcophagusBack.gameObject.SetLayer(val - 1);
         _sarcophagusAnimation.gameObject.SetLayer(val + GameplaySettings.Game.GetLayer(CenterOffsetX, CenterOffsetY - 1 + GameplaySettings.Game.SarcophagLayerOffset));
      }

      public override void SetSpriteVisibility(bool isVisible)
      {
         if (_sarcophagusContainer.activeInHierarchy != isVisible)
         {
            _sarcophagusContainer.SetActive(isVisible);
         }
      }

      private void PlaySarcophagusAnimation()
      {
         if (_sarcophagusAnimation != null)
         {
            // The animation is named after the new state: closed plays "closing" and open plays
            // "opening".
            string animationName = !IsOpened ? "closing" : "opening";
            _sarcophagusAnimation.PlayAnim(animationName);
            PermanentSingleton<AudioManager>.Instance.PlayEffect(IsOpened ? AudioManager.ClipType.SarcophagusOpen : AudioManager.ClipType.SarcophagusClose);
         }
      }

      public override void Reset()
      {
         Singleton<GameEventManager>.Instance.LevelProceedAction -= UpdateSarcophagus;

         // None is not Active, so a handler call after Reset would also unsubscribe.
         State = GameComponentState.None;
         SetSpriteVisibility(false);
         SetStateChangeCallback(null);
         SetParams(null);
         ComponentType = GameComponentType.Undefined;
      }

      private void OnDisable()
      {
         // Unsubscribing here stops the GameEventManager singleton from calling into a disabled
         // object.
         Singleton<GameEventManager>.Instance.LevelProceedAction -= UpdateSarcophagus;
      }
   }
}
