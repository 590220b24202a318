/*
 * Moves this object's tk2dSprite and its active children onto another sprite collection, in edit
 * mode too, keeping each sprite's current name. ApplyProperties does nothing while no target
 * collection is set.
 */
using UnityEngine;

namespace CalveVel.Helpers.UI
{
    [ExecuteInEditMode]
    public class ChangeSpriteCollection : MonoBehaviour
    {
        [SerializeField]
        private tk2dSpriteCollectionData _targetCollection;

        public tk2dSpriteCollectionData TargetCollection
        {
            get { return _targetCollection; }
        }

        public void ApplyProperties()
        {
            if (_targetCollection != null)
            {
                var sprites = GetComponentsInChildren<tk2dSprite>();
                for (int i = 0; i < sprites.Length; i++)
                {
                    // Sprites are matched by name, so the target needs a sprite for each current
                    // name. MakePixelPerfect then sizes each one to its new sprite.
                    string curName = sprites[i].CurrentSprite.name;
                    sprites[i].SetSprite(_targetCollection, curName);
                    sprites[i].MakePixelPerfect();
                }
            }
        }
    }
}
