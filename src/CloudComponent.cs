/*
 * Shows and hides a Spine cloud drawn over a game element, following the component's state. Init
 * and ChangeState to Active turn the cloud on in its "Stop" pose with the idle animation manager
 * running. Any other new state plays the death animation and a dismiss effect. When that animation
 * ends, OnCompleteDeath hides the cloud and sends the completion event. Reset hides the cloud at
 * once, with no animation and no events.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using BubbleBirds5.Game;
using BubbleBirds5.Model.Game;
using BubbleBirds5.SpineAnim;
using CalveVel.Helpers.Singleton;
using Game.GameElements.GameComponent;
using Game.GameElements.GameComponent.Interfaces;
using Game.GameElements.GameComponent.Cloud;
using Game.GameElements.GameComponent.Interfaces.ComponentData;
using GameplaySettings = BubbleBirds5.Settings.GameplaySettings;

public class CloudComponent : GameComponentBase
{
   [SerializeField] private SkeletonAnimation _cloudAnim;
   [SerializeField] private string _animDeath = string.Empty;
   [SerializeField] private SpineAnimManager _idleAnimManager;

   private float _targetScaleX;
   private float _targetScaleY;
   private float _targetXPos;
   private float _targetYPos;
   private Vector2 _initScale;
   private Vector2 _initPos;

   private DG.Tweening.Tweener _fadeTween;
   private bool _floatEnabled;

   /// <summary>
   /// After base.Init, State picks the branch, and only the Active branch reports a state change;
   /// if _cloudAnim is unassigned, nothing is shown or hidden.
   /// </summary>
   public override void Init(GameComponentType cType, GameComponentState initialState, IComponentParams componentParams)
   {
      base.Init(cType, initialState, componentParams);
      if (_cloudAnim != null)
      {
         if (State == GameComponentState.Active)
         {
            ActiveCloud();
            SendEventChangeState(true);
         }
         else
         {
            DeactiveCloud();
         }
      }
   }

   public override void SetSpriteVisibility(bool isVisible)
   {
      if (_cloudAnim.gameObject.activeInHierarchy != isVisible)
      {
         _cloudAnim.gameObject.SetActive(isVisible);
      }
   }

   public override void Reset()
   {
      SetStateChangeCompleteCallback(null);

      State = GameComponentState.Disabled;
      DeactiveCloud();
   }

   public override void ChangeState(GameComponentState newState)
   {
      // The early return for a repeated state keeps the death animation and dismiss effect from
      // replaying; every state other than Active counts as removal.
      if (newState == State) { return; }
      State = newState;
      if (State == GameComponentState.Active)
      {
         ActiveCloud();
      }
      else
      {
         SpineAnimHelper.PlayAnim(_cloudAnim, _animDeath, OnCompleteDeath);
         Singleton<GameElementEffects>.Instance.PlayEffect(AnimationType.CloudDismiss, this.transform.position, null, null, null, SortOrder);
      }

      // The state event goes out at once, while the completion event for a removal waits until the
      // death animation ends in OnCompleteDeath.
      SendEventChangeState(State == GameComponentState.Active);
   }

   public override void SetLayer(int val)
   {
      base.SetLayer(val);
      // The cloud's layer is val plus an offset from GameplaySettings, taken from this component's
      // centre offsets with the Y argument lowered by one and shifted by CloudLayerOffset.
      _cloudAnim.gameObject.SetLayer(val + GameplaySettings.Game.GetLayer(CenterOffsetX, CenterOffsetY - 1 + GameplaySettings.Game.CloudLayerOffset));
   }

   private void OnCompleteDeath()
   {
      // The white tint and "Stop" pose are restored before hiding, so a later ActiveCloud starts
      // from the default look rather than the last death frame.
      SetDefaultAnim();
      DeactiveCloud();
      SendEventChangeComplete();
   }

   private void DeactiveCloud()
   {
      _idleAnimManager.enabled = false;
      _cloudAnim.gameObject.SetActive(false);
   }

   private void ActiveCloud()
   {
      // The object is enabled before the animation is set, and the idle manager is switched on
      // last, once the default pose is in place.
      _cloudAnim.gameObject.SetActive(true);
      SetDefaultAnim();
      _idleAnimManager.enabled = true;
   }

   /// <summary>
   /// Also callable from the inspector's context menu; it returns the skeleton tint to white and
   /// plays "Stop", and does nothing when _cloudAnim is unassigned.
   /// </summary>
   [ContextMenu("Default anim")]
   private void SetDefaultAnim()
   {
      if (_cloudAnim != null)
      {
         if (_cloudAnim.Skeleton != null)
         {
            _cloudAnim.Skeleton.SetColor(Color.white);
         }
         SpineAnimHelper.PlayAnim(_cloudAnim, "Stop");
      }
   }
}
