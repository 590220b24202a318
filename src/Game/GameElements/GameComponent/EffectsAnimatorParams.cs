/*
 * Animation settings for ComponentEffectsAnimator: a world position and an optional sorting layer,
 * where null means no layer is passed to the effect.
 */
using Game.GameElements.GameComponent.Interfaces.View;
using UnityEngine;

namespace Game.GameElements.GameComponent
{
    public class EffectsAnimatorParams : IComponentAnimatorParams
    {
        public EffectsAnimatorParams(Vector3 position, int? layer)
        {
            Position = position;
            Layer = layer;
        }
        
        public Vector3 Position { get; private set; }
        public int? Layer { get; private set; }
    }
}
