/*
 * Shows a chain overlay on an element, either a link or a lock (two Spine skeletons under one
 * container), and animates its break. Init clears the component with Reset, sets the container at
 * local z -5 and turns it to the link angle for ChainLink params. The container is shown only when
 * the state is Active, which also picks the matching skeleton. Leaving Active starts a 0.25 s
 * tween that shrinks and fades both skeletons and plays the break effect; when it ends,
 * FadeAnimationComplete hides the container and sends completion. Every tween targets this, so
 * Reset and a return to Active can kill a fade still running.
 */
namespace Game.GameElements.GameElement
{
   using DG.Tweening;
   using UnityEngine;
   using Spine.Unity;
   using CalveVel.Helpers.Singleton;
   using Game.GameElements.GameComponent;
   using Game.GameElements.GameComponent.ChainLink;
   using Game.GameElements.GameComponent.Interfaces.ComponentData;
   using GameplaySettings = BubbleBirds5.Settings.GameplaySettings;

   public class ChainComponent : GameComponentBase
   {
      [SerializeField] private GameObject _chainSprite;
      [SerializeField] private SkeletonAnimation _chain;
      [SerializeField] private SkeletonAnimation _lock;

      /// <summary>
      /// Reset sets this back to None; nothing else in this class reads or writes it.
      /// </summary>
      [HideInInspector] public GameComponentMessage StoredMessage;

      private DG.Tweening.Tweener _fadeTween;

      public override void Init(GameComponentType cType, GameComponentState initialState, IComponentParams componentParams)
      {
         // Reset runs before base.Init, so a fade still running is killed and the callbacks and
         // params are cleared before the new setup.
         Reset();
         base.Init(cType, initialState, componentParams);

         if (_chainSprite != null)
         {
            _chainSprite.gameObject.transform.localPosition = new Vector3(0, 0, -5.0f);
            _chainSprite.transform.localScale = Vector3.one;

            // Only a ChainLink with ChainLinkParams is turned to its link angle; every other case
            // clears the rotation, so an earlier angle does not carry over.
            if (cType == GameComponentType.ChainLink && componentParams is ChainLinkParams)
            {
               _chainSprite.gameObject.transform.eulerAngles = new Vector3(0, 0, (float)((ChainLinkParams)componentParams).GetLinkAngle());
            }
            else
            {
               _chainSprite.gameObject.transform.eulerAngles = Vector3.zero;
            }

            _chainSprite.gameObject.SetActive(this.State == GameComponentState.Active);

            // The skeleton is chosen only for an Active Init; an inactive Init leaves both
            // skeletons as they were.
            if (this.State == GameComponentState.Active)
            {
               SendEventChangeState(true);
               SetElementChain(cType);
            }
         }
      }

      public override void ChangeState(GameComponentState newState)
      {
         if (newState == State) { return; }
         State = newState;
         if (State == GameComponentState.Active)
         {
            // Killing the fade keeps its completion from hiding the container after reactivation;
            // scale and colour are restored because the fade may have left them shrunk or
            // transparent.
            DOTween.Kill(this);
            _chainSprite.transform.localScale = Vector3.one;
            SetChainColor(Color.white);
            _chainSprite.gameObject.SetActive(true);
         }
         else
         {
            // The tween runs 1 → 0 over 0.25 s; halfway, at 0.5, the container is at half scale
            // and both skeletons are at alpha 0.5.
            DOTween.To(FadeAnimationUpdate, 1, 0, 0.25f)
                   .OnComplete(FadeAnimationComplete).SetTarget(this);

            Singleton<GameElementEffects>.Instance.PlayEffect(AnimationType.ChainLinkBreak, this.transform.position, null, null, null, SortOrder);
         }
         // The state event goes out at once; completion waits for FadeAnimationComplete.
         SendEventChangeState(State == GameComponentState.Active);
      }

      public override void SetLayer(int val)
      {
         base.SetLayer(val);
         _chain.gameObject.SetLayer(val + GameplaySettings.Game.GetLayer(CenterOffsetX, CenterOffsetY - 1 + GameplaySettings.Game.ChainLayerOffset));
         _lock.gameObject.SetLayer(val + GameplaySettings.Game.GetLayer(CenterOffsetX, CenterOffsetY - 1 + GameplaySettings.Game.ChainLayerOffset));
      }

      public override void SetSpriteVisibility(bool isVisible)
      {
         if (_chainSprite.gameObject.activeInHierarchy != isVisible)
         {
            _chainSprite.gameObject.SetActive(isVisible);
         }
      }

      private void SetElementChain(GameComponentType element)
      {
         switch (element)
         {
            case GameComponentType.ChainLock:
               _lock.gameObject.SetActive(true);
               _chain.gameObject.SetActive(false);
               break;
            case GameComponentType.ChainLink:
               _lock.gameObject.SetActive(false);
               _chain.gameObject.SetActive(true);
               break;
         }
      }

      private void FadeAnimationUpdate(float newvalue)
      {
         _chainSprite.transform.localScale = new Vector3(newvalue, newvalue, 1);
         Color materialColor = new Color(1f, 1f, 1f, newvalue);
         SetChainColor(materialColor);
      }

      private void SetChainColor(Color val)
      {
         _chain.Skeleton.SetColor(val);
         _lock.Skeleton.SetColor(val);
      }

      private void FadeAnimationComplete()
      {

         // Init and a change back to Active kill the fade first, so this check is only a safeguard.
         if (State != GameComponentState.Active)
         {
            _chainSprite.gameObject.SetActive(false);
         }
         _chainSprite.transform.localScale = Vector3.one;
         // This clears the z -5 that Init set, so the container sits at z 0 until the next Init.
         _chainSprite.transform.localPosition = Vector2.zero;
         // Alpha is left at 0; Reset or a change back to Active sets it back to white.
         SetChainColor(new Color(1f, 1f, 1f, 0f));

         SendEventChangeComplete();
      }

      public override void Reset()
      {
         DOTween.Kill(this);
         _chainSprite.gameObject.SetActive(false);
         SetStateChangeCallback(null);
         SetStateChangeCompleteCallback(null);
         SetParams(null);

         SetChainColor(Color.white);
         StoredMessage = GameComponentMessage.None;
         // Resets the tint and message, hides the container and drops both callbacks and the
         // params; SetChainColor needs both skeletons to be assigned.
         ComponentType = GameComponentType.Undefined;
      }
   }
}
