/*
 * Shows one collection card. Initialize binds it to an item and sets the card number from the
 * item's position across all collections, the sprite from the item id, the rare marker, and zero
 * rotations. UpdateState then asks the reward controller how many of the item are owned and
 * switches between the opened and closed parts with an xN count. Initialize must run before
 * UpdateState, which uses the stored item and controller.
 */
using BubbleBirds5.Collections.Logic;
using UnityEngine;

namespace BubbleBirds5.Collections.View
{
    public class CollectionItemView : MonoBehaviour
    {
        #region Fields

        [SerializeField] private Transform _back;
        [SerializeField] private GameObject _openedItem;
        [SerializeField] private GameObject _closedItem;
        [SerializeField] private GameObject _rareItem;

        [SerializeField] private UILabel _indexLabel;
        [SerializeField] private UISprite _cardSprite;
        [SerializeField] private UILabel _countLabel;

        private CollectionItem _item;
        private ICollectionsController _controller;

        #endregion Fields

        #region PublicMethods

        public void Initialize(CollectionItem item)
        {
            if (_controller == null)
            {
                _controller = CollectionsController.Instance;
            }

            _item = item;
            // GetItemIndex is zero-based, so the first item of the first collection shows 1.
            _indexLabel.text = (_controller.GetItemIndex(item.Id) + 1).ToString();
            _cardSprite.spriteName = _item.Id.ToString();
            _rareItem.SetActive(_item.Rarity == CollectionItemRarity.rare);

            _back.eulerAngles = Vector3.zero;
            _closedItem.transform.eulerAngles = Vector3.zero;
        }

        public void UpdateState()
        {
            ShowState(_controller.RewardController.GetItemsCount(_item.Id));
            UpdateAdditionalInfo();
        }

        /// <summary>
        /// Example: 0 shows the closed part and "x0"; 2 shows the opened part and "x2".
        /// </summary>
        public void ShowState(int count)
        {
            var isOpened = count > 0;
            _openedItem.SetActive(isOpened);
            _closedItem.SetActive(!isOpened);
            _countLabel.text = $"x{count}";
        }

        #endregion PublicMethods

        /// <summary>
        /// Lets a special cell refresh its own parts after the state is shown.
        /// </summary>
        protected virtual void UpdateAdditionalInfo()
        {
        }
    }
}
