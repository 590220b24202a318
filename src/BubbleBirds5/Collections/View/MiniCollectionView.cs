/*
 * Shows a compact collection with its title and a grid of item views. Initialize can be called
 * again with new data: existing views are reinitialized by index, and new ones are created only
 * when items outnumber views. Callers refresh all views, one view, or one view with a shown count,
 * by index. Indices past the view list are ignored.
 */
using BubbleBirds5.Collections.Logic;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace BubbleBirds5.Collections.View
{
    public class MiniCollectionView : MonoBehaviour
    {
        [SerializeField]
        private UILabel _nameLabel;
        [SerializeField]
        private UIGrid _contentGrid;
        [SerializeField]
        private CollectionItemView _itemRes;
        private ICollection _data;
        private readonly List<CollectionItemView> _views = new List<CollectionItemView>();

        public void Initialize(ICollection data)
        {
            _data = data;
            SetInfo();
            CreateItems();
        }

        private void SetInfo()
        {
            _nameLabel.text = I2.Loc.ScriptLocalization.Get(string.Format("Collections/{0}CollectionTitle", _data.Id));
        }

        private void CreateItems()
        {
            // Views beyond the current item count are left as they are.
            for (int i = 0; i < _data.Items.Count(); i++)
            {
                var item = _data.Items.ElementAt(i);

                // если объектов замест меньше, чем предметов
                if(_views.Count <= i)
                {
                    var obj = Instantiate(_itemRes, _contentGrid.transform);
                    obj.Initialize(item);
                    _views.Add(obj);
                }
                else
                {
                    _views[i].Initialize(item);
                }
            }
        }

        public void UpdateState()
        {
            foreach (var item in _views)
            {
                item.UpdateState();
            }
        }

        public void UpdateItemState(int index)
        {
            if(_views.Count > index)
            {
                _views[index].UpdateState();
            }
        }

        public void ShowItemState(int index, int count)
        {
            if (_views.Count > index)
            {
                _views[index].ShowState(count);
            }
        }

        /// <summary>
        /// Example: index 7 uses child 2. If the grid has fewer children than that, Vector3.zero is
        /// returned.
        /// </summary>
        public UnityEngine.Vector3 GetCardPosition(int index)
        {
            // заглушка для того, чтобы неоправданно не растягивать коллекцию. Всегда используются позиции только пяти элементов.
            int i = index % 5;
            if (_contentGrid.transform.childCount <= i) return Vector3.zero;
            return _contentGrid.GetChild(i).position;
        }
    }
}
