/*
 * Holds one background tile made of a normal, a shadow and a light sprite. Its flip and shadow
 * offset setters push the new value to those sprites at once, which also works in edit mode.
 */
using UnityEngine;

namespace BubbleBirds5.View.Background
{
    [ExecuteInEditMode]
    public class BackgroundItem : MonoBehaviour
    {
        [SerializeField]
        private UISprite _normalSprite;
        
        [SerializeField]
        private UISprite _shadowSprite;

        [SerializeField]
        private UISprite _lightSprite;
        
        private UIBasicSprite.Flip _flip;

        /// <summary>
        /// Setting the value applies it to all three sprites immediately.
        /// </summary>
        public UIBasicSprite.Flip Flip
        {
            get { return _flip; }
            set
            {
                _flip = value;
                OnFlipChanged();
            }
        }

        private void OnFlipChanged()
        {
            _normalSprite.flip = Flip;
            _shadowSprite.flip = Flip;
            _lightSprite.flip = Flip;
        }

        private Vector2 _size;
        
        public Vector2 ShadowSize
        {
            get { return _size; }
            set
            {
                _size = value;
                OnShadowSizeChanged();
            }
        }

        /// <summary>
        /// Shadow and light move in opposite directions by the same offset. Example: ShadowSize (4,
        /// 2) puts the shadow at (-4, -2, 0) and the light at (4, 2, 0).
        /// </summary>
        private void OnShadowSizeChanged()
        {
            _shadowSprite.cachedTransform.localPosition = new Vector3(-ShadowSize.x, -ShadowSize.y);
            _lightSprite.cachedTransform.localPosition = new Vector3(ShadowSize.x, ShadowSize.y);
        }
    }
}
