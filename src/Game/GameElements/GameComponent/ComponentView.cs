/*
 * Joins a component's sprite and animator behind IComponentView. Both parts are optional, and each
 * call degrades to a no-op or an immediate callback when its part is missing. Message processors
 * use PlayAnimation; ComponentController uses visibility and Reset.
 */
using Game.GameElements.GameComponent.Interfaces.View;

namespace Game.GameElements.GameComponent
{
    public class ComponentView : IComponentView
    {
        private IComponentSprite _sprite;
        private IComponentAnimator _animator;

        public ComponentView()
        { }

        public void Init(IComponentSprite sprite, IComponentAnimator animator)
        {
            _sprite = sprite;
            _animator = animator;
        }
        
        public void SetSprite(string spriteId)
        {
            if(_sprite != null)
            {
                _sprite.Sprite = spriteId;
            }
        }

        public void SetSpriteVisibility(bool isVisible)
        {
            if(_sprite != null)
            {
                _sprite.IsVisible = isVisible;
            }
        }

        /// <summary>
        /// By default the static sprite is hidden while the animation plays. If no animator is set,
        /// completion is reported synchronously, so callers always receive their callback.
        /// </summary>
        public void PlayAnimation(int animType, System.Action completeCallback, IComponentAnimatorParams animatorParams = null, bool hideSprite = true)
        {
            if (hideSprite)
            {
                SetSpriteVisibility(false);
            }
            
            if (_animator != null)
            {
                _animator.PlayAnimation(animType, completeCallback, animatorParams);
            }
            else if(completeCallback != null)
            {
                completeCallback();
            }
        }

        public void Reset()
        {
            // Resetting only hides the sprite; the sprite and animator references are kept for
            // reuse.
            SetSpriteVisibility(false);
        }
    }
}
