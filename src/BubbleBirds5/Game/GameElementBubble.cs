/*
 * Handles two animation events for a bubble element. When a drop animation starts, it disables its
 * chain link, chain lock and cloud modifiers before the base class handles the start. When the
 * final animation completes, it returns the element to the object pool and reports a collected
 * bird.
 */
namespace BubbleBirds5.Game
{
    using global::Game.GameElements.GameComponent;
    using CalveVel.Helpers.Singleton;

    public class GameElementBubble : GameElementAnimated
    {
        protected override void OnInitStartedAnim(
          int typeAnim,
          object data)
        {
            var animSubTypeDefault = AnimatorBase.ConvertType<AnimSubTypeDefault>(
              typeAnim);
            // The modifiers are switched off before base.OnInitStartedAnim runs, so the base start
            // logic already sees them disabled.
            if (animSubTypeDefault == AnimSubTypeDefault.drop)
                this.SetModifiersState(
                  new GameComponentType[3]
                  {
                    GameComponentType.ChainLink,
                    GameComponentType.ChainLock,
                    GameComponentType.Cloud
                  },
                  GameComponentState.Disabled);
            base.OnInitStartedAnim(typeAnim, data);
        }

        protected override void OnCompleteAnim(int typeAnim, object data)
        {
            // The base completion logic runs for every animation type. The pooling and reporting
            // below apply only to the final animation.
            base.OnCompleteAnim(typeAnim, data);
            AnimSubTypeDefault animSubTypeDefault = AnimatorBase.ConvertType<AnimSubTypeDefault>(
              typeAnim);
            if (animSubTypeDefault != AnimSubTypeDefault.finalAnimation)
                return;
            // The element goes back to the pool before the collected-bird event is raised, so
            // listeners of that event see it already pooled.
            Singleton<GameObjectPool>.Instance.ReturnToPool(
              this, false, -1f);
            Singleton<GameEventManager>.Instance.ReportBirdCollected();
        }
    }
}
