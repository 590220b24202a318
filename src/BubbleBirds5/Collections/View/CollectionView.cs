/*
 * Shows one collection in a full list: its icon, name, first reward, found/total count and a
 * reward button. Initialize stores the data, sets static info, creates one item view per item
 * under fixed roots, then refreshes state. UpdateState can be called again later to refresh the
 * count, the button and every item view. The button's click is passed on through the
 * OnReceiveReward event.
 */
using BubbleBirds5.Collections.Logic;
using BubbleBirds5.Collections.Logic.Converter;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.Helper;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BubbleBirds5.Collections.View
{
    public class CollectionView : MonoBehaviour
    {
        /// <summary>
        /// Item views are created only up to this many roots. Extra items get no view.
        /// </summary>
        [SerializeField]
        private UnityEngine.Transform[] _itemRoots = new Transform[5];
        [SerializeField]
        private UISpriteSetter _icon;
        [SerializeField]
        private UILabel _nameLabel;
        [SerializeField]
        private UILabel _descriptionLabel;
        [SerializeField]
        private BaseRewardView _rewardInfo;
        [SerializeField]
        private UIButton _rewardButton;
        [SerializeField]
        private UILabel _rewardButtonText;
        [SerializeField]
        private UIBtnAnimHelper _rewardButtonAnim;
        [SerializeField]
        private GameObject _separator;
        [SerializeField]
        private CollectionItemView _itemRes;
        private ICollection _data;
        private readonly List<CollectionItemView> _items = new List<CollectionItemView>();

        public event Action OnReceiveReward;

        /// <summary>
        /// isLast hides the separator for the final entry in a list.
        /// </summary>
        public void Initialize(ICollection data, bool isLast = false)
        {
            _data = data;
            _separator.SetActive(!isLast);
            _rewardButton.onClick.Add(new EventDelegate(OnRewardButtonClick));
            SetInfo();
            CreateItems();
            UpdateState();
        }

        private void OnRewardButtonClick()
        {
            if (OnReceiveReward != null)
                OnReceiveReward.Invoke();
        }

        private void SetInfo()
        {
            _icon.SetIcon(CollectionConverter.ToStr(_data.Id), UIPlaceType.Collection,0.93f);
            _nameLabel.text = I2.Loc.ScriptLocalization.Get(string.Format("Collections/{0}CollectionName", _data.Id.ToString()));
            // If the collection has no rewards, an empty BaseReward is shown.
            _rewardInfo.SetReward(_data.Rewards.Count > 0 ? _data.Rewards[0] : new BaseReward(), null);
        }

        private void CreateItems()
        {
            int index = 0;
            foreach (CollectionItem item in _data.Items)
            {                
                if (_itemRoots.Length <= index) break;
                
                CollectionItemView obj = Instantiate(_itemRes, _itemRoots[index]);
                obj.Initialize(item);
                _items.Add(obj);
                index++;                
            }
        }

        public void UpdateState()
        {
            int foundItems = _data.FoundItems;
            int totalItems = _data.TotalItems;

            // The localized format takes found items as {0} and total items as {1}.
            _descriptionLabel.text = string.Format(I2.Loc.ScriptLocalization.Get("Collections/CollectionDescription"), foundItems, totalItems);

            // The button is enabled only when every item is found. A collection with 0 of 0 items
            // also counts as complete.
            UpdateRewardButton(foundItems == totalItems);

            foreach (var item in _items)
            {
                item.UpdateState();
            }
        }

        private void UpdateRewardButton(bool isEnabled)
        {
            _rewardButton.isEnabled = isEnabled;
            _rewardButtonAnim.enabled = isEnabled;
            // Disabled: light grey text with a grey outline. Enabled: pale yellow text with a
            // black outline. Both outlines use alpha 70/255.
            _rewardButtonText.color = !isEnabled ? new Color(235f / 255f, 235f / 255f, 235f / 255f) : new Color(245f / 255f, 1f, 153f / 255f);
            _rewardButtonText.effectColor = !isEnabled ? new Color(98f / 255f, 98f / 255f, 98f / 255f, 70f / 255f) : new Color(0f, 0f, 0f, 70f / 255f);
        }
    }
}
