/*
 * Adapts a tk2dSprite to IComponentSprite. It remembers the sprite name and the visibility flag,
 * and applies them to the tk2d sprite and its GameObject once a reference has been given through
 * Init.
 */
using Game.GameElements.GameComponent.Interfaces.View;

namespace Game.GameElements.GameComponent
{
    public class ComponentTk2DSprite : IComponentSprite
    {
        private tk2dSprite _spriteReference;
        private string _spriteName;
        private bool _isVisible;

        public ComponentTk2DSprite()
        { }

        public string Sprite
        {
            get { return _spriteName;}
            set
            {
                _spriteName = value;
                // The name is stored even without a reference, but Init does not apply a stored
                // name later.
                if(_spriteReference != null)
                {
                    _spriteReference.SetSprite(_spriteName);
                }
            }
        }

        public bool IsVisible
        {
            get { return _isVisible;}
            set
            {
                // _isVisible starts false, so assigning false before any true returns here and
                // leaves the GameObject's active state untouched.
                if (_isVisible == value)
                    return;

                _isVisible = value;
                if (_spriteReference != null)
                {
                    _spriteReference.gameObject.SetActive(_isVisible);
                }
            }
        }

        public void Init(tk2dSprite spriteReference)
        {
            _spriteReference = spriteReference;
        }
    }
}
