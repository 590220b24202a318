/*
 * Component view set up with a sprite and an animator. It sets the sprite id and visibility, and
 * the hideSprite argument of PlayAnimation defaults to true.
 */
using System;

namespace Game.GameElements.GameComponent.Interfaces.View {
    public interface IComponentView {
        void Init(IComponentSprite sprite, IComponentAnimator animator);
        void SetSprite(string spriteId);
        void SetSpriteVisibility(bool isVisible);
        void PlayAnimation(int animType, Action completeCallback, IComponentAnimatorParams animatorParams = null, bool hideSprite = true);
        void Reset();
    }
}
