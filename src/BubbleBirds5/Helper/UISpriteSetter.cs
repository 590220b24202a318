using UnityEngine;

namespace BubbleBirds5.Helper
{
    /// <summary>
    /// Sets a sprite by its item id and scales it for the place it is shown in.
    /// The sprite name is the item id; the place only says where the icon stands.
    /// </summary>
    public class UISpriteSetter : MonoBehaviour
    {
        [SerializeField] private UISprite _sprite;

        public void SetIcon(string id, UIPlaceType place, float scale)
        {
            _sprite.spriteName = id;
            transform.localScale = new Vector3(scale, scale, 1f);
        }
    }
}
