/*
 * Builds a background strip in the editor or at runtime: UpdateItems destroys every BackgroundItem
 * under the NGUI table and instantiates a fresh set from a prefab. Each new item gets the shared
 * shadow offset and a random sprite flip, and the table is then re-laid out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BubbleBirds5.View.Background
{
    /// <summary>
    /// Runs in edit mode as well, so UpdateItems can rebuild the strip without entering play mode.
    /// </summary>
    [ExecuteInEditMode]
    public class Background : MonoBehaviour
    {
        [SerializeField]
        private BackgroundItem _backgroundItemPrefab;
        
        [SerializeField]
        private UITable _backgroundTable;
        
        [SerializeField]
        private Vector2 _shadowOffset;
        
        [SerializeField]
        private int _itemsCount;

        /// <summary>
        /// Serialized list of the items created by the last rebuild; it is rebuilt from scratch
        /// each time.
        /// </summary>
        [SerializeField]
        private List<BackgroundItem> _items;

        public void UpdateItems()
        {
            if (_items == null)
            {
                _items = new List<BackgroundItem>();
            }
            
            BackgroundItem[]items = _backgroundTable.GetComponentsInChildren<BackgroundItem>();
            foreach (BackgroundItem item in items)
            {
                // DestroyImmediate is used because deferred Destroy is not available in edit mode.
                DestroyImmediate(item.gameObject);
            }

            _items.Clear();

            for (int i = 0; i < _itemsCount; i++)
            {
                GameObject go = NGUITools.AddChild(_backgroundTable.gameObject, _backgroundItemPrefab.gameObject);
                
                BackgroundItem item = go.GetComponent<BackgroundItem>();

                // An instance without a BackgroundItem stays a child of the table but is not
                // tracked or configured.
                if (item != null)
                {
                    item.ShadowSize = _shadowOffset;

                    // The integer range excludes its upper bound, so it draws from 0 up to one
                    // less than the number of Flip values before casting.
                    UIBasicSprite.Flip flip = (UIBasicSprite.Flip)UnityEngine.Random.Range(0, Enum.GetValues(typeof(UIBasicSprite.Flip)).Length);

                    item.Flip = flip;

                    _items.Add(item);
                }
            }

            // Lays out the new children; a count of zero or less leaves the table empty.
            _backgroundTable.Reposition();
        }
    }
}
