/*
 * Displays one collection item either as an opened card with its count or as a closed placeholder,
 * choosing sprites and back-icon placement by item type. Initialize must run first: it caches the
 * controller, stores the item, resets rotations and sets sprites. UpdateState then reads the owned
 * count from the reward controller and passes it to ShowState, which can also be called directly
 * with a known count.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BubbleBirds5.Helper;
using BubbleBirds5.Collections.Logic;
using BubbleBirds5.Collections.Logic.Converter;
using CalveVel.Helpers.Singleton;


namespace BubbleBirds5.Collections.View
{
	public class MiniCollectionItemView : MonoBehaviour 
    {
        #region Fields
        /// <summary>
        /// Per-type override for the back icon, edited in the inspector; a type with no entry uses
        /// the default back scale with zero position and rotation.
        /// </summary>
        [Serializable]
        class CustomSettings
        {
            [SerializeField]
            CollectionItemType _type;
            [SerializeField]
            float _iconScale;
            [SerializeField]
            Vector3 _iconPos;
            [SerializeField]
            Vector3 _iconRotate;

            public CollectionItemType Type { get { return _type; } }
            public float IconScale { get { return _iconScale; } }
            public Vector3 IconPos { get { return _iconPos; } }
            public Vector3 IconRotate { get { return _iconRotate; } }
        }

        [SerializeField] Transform _back;
        [SerializeField] GameObject _openedItem;
        [SerializeField] GameObject _closedItem;
        [SerializeField] UISpriteSetter _backSprite;
        [SerializeField] UISpriteSetter _cardSprite;
        [SerializeField] UILabel _countLabel;
        [SerializeField] float _defaultBackScale = 1.0f;
        [SerializeField] float _defaultCardScale = 1.0f;
        /// <summary>
        /// Searched in order by SetSprites; when several entries share a type, only the first one
        /// is used.
        /// </summary>
        [SerializeField] List<CustomSettings> _customSettings = new List<CustomSettings>();

        private CollectionItem _item;

        private ICollectionsController _controller;
        #endregion
        
        #region Public methods
        /// <summary>
        /// The controller is looked up only once per instance, so re-initializing the same view
        /// with another item reuses it. Rotations are reset to world zero so the back and closed
        /// objects start upright for each new item.
        /// </summary>
        public void Initialize(CollectionItem item)
        {
            if (_controller == null)
            {
                _controller = PermanentSingleton<CollectionsController>.Instance;
            }

            _item = item;

            _back.eulerAngles = Vector3.zero;
            _closedItem.transform.eulerAngles = Vector3.zero;

            SetSprites(_item.Id);
        }

        public void UpdateState()
        {
            // Requires Initialize to have run, because it reads both _controller and _item.
            ShowState(_controller.RewardController.GetItemsCount(_item.Id));
        }

        public void ShowState(int count)
        {
            // Zero or a negative count shows the closed state, while the label still shows the raw
            // value, for example "x0".
            bool isOpened = count > 0;
            _openedItem.SetActive(isOpened);
            _closedItem.SetActive(!isOpened);
            _countLabel.text = String.Format("x{0}", count);
        }

        #endregion
        
        #region Service methods
        /// <summary>
        /// The card sprite always uses the default card scale; only the back sprite takes the
        /// per-type scale, local position and world rotation.
        /// </summary>
        private void SetSprites(CollectionItemType type)
        {
            float backScale = _defaultBackScale;
            Vector3 backPos = Vector3.zero;
            Vector3 backRot = Vector3.zero;
            if (_customSettings != null)
            {
                // Example: an entry for a type with scale 0.8 gives that type's back sprite 0.8
                // instead of _defaultBackScale.
                CustomSettings settings = _customSettings.Find(s => s.Type == type);
                if (settings != null)
                {
                    backScale = settings.IconScale;
                    backPos = settings.IconPos;
                    backRot = settings.IconRotate;
                }
            }

            _cardSprite.SetIcon(CollectionConverter.ToStr(type), UIPlaceType.Collection, _defaultCardScale);
            _backSprite.SetIcon(CollectionConverter.ToStr(type), UIPlaceType.CollectionItemBack, backScale);

            _backSprite.transform.localPosition = backPos;
            _backSprite.transform.eulerAngles = backRot;
        }
        #endregion
    }
}
