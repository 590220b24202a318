/*
 * Plays the animation chosen by an int, with optional params and a completion callback.
 */
using System;

namespace Game.GameElements.GameComponent.Interfaces.View {
    public interface IComponentAnimator {
        void PlayAnimation(int animType, Action completeCallback, IComponentAnimatorParams animatorParams = null);
    }
}
