/*
 * Plays component animations as effects through an IGameElementEffects instance. It reads the
 * position and sorting layer from EffectsAnimatorParams when those are supplied.
 */
using Game.GameElements.GameComponent.Interfaces.View;

namespace Game.GameElements.GameComponent
{
    public class ComponentEffectsAnimator : IComponentAnimator
    {
        private readonly IGameElementEffects _effects;

        public ComponentEffectsAnimator(IGameElementEffects effects)
        {
            _effects = effects;
        }

        public void PlayAnimation(int animType, System.Action completeCallback
            , IComponentAnimatorParams animatorParams = null)
        {
            // A null value or any other params type fails this check and falls through to the
            // world origin with no layer.
            if (animatorParams is EffectsAnimatorParams)
            {
                EffectsAnimatorParams concreteParams = animatorParams as EffectsAnimatorParams;
                // The int animation id is cast back to AnimationType; the completion callback is
                // passed on, and the effects system is left to call it.
                _effects.PlayEffect((AnimationType)animType, concreteParams.Position, completeCallback,
                        null, null, concreteParams.Layer);
            }
            else
            {
                _effects.PlayEffect((AnimationType)animType, UnityEngine.Vector3.zero, completeCallback,
                        null, null, null);
            }
            
        }
    }
}
