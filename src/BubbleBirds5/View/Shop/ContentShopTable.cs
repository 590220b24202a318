/*
 * Fills a shop table container with item views and then lays it out again. SetItems clears the
 * table, adds each view, logs any view the table rejects along with its shop item Id, and carries
 * on. Reposition refreshes the table right away and again 0.02 seconds later.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace BubbleBirds5.View.Shop
{
    public class ContentShopTable : MonoBehaviour
    {
        [SerializeField]
        private ShopTableContainer _table;

        /// <summary>
        /// Установить список вью.
        /// </summary>
        public void SetItems(List<ShopItemView> items)
        {
            _table.ClearTable();
            foreach (var item in items)
            {
                // A rejected item is left out of the table without stopping the loop.
                if (!_table.TryAddItem(item))
                {
                    Debug.LogErrorFormat("Error add shopItem {0}", item.ShopItem.Id);
                }
            }
            Reposition();
        }

        /// <summary>
        /// Релейаут списка таблицы.
        /// </summary>
        [ContextMenu("Reposition")]
        public void Reposition()
        {
            RepositionImmediately();
            // Invoke finds the method by its name string, so this text must match
            // RepositionImmediately if that method is renamed.
            Invoke("RepositionImmediately", 0.02f);
        }

        /// <summary>
        /// Релейаут списка таблицы.
        /// </summary>
        public void RepositionImmediately()
        {
            _table.RefreshTable();
        }
    }
}
