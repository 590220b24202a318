/*
 * Shows one boost slot in an NGUI panel: a boost icon, a count badge that reads "+" when none are
 * owned, a selection highlight, and a lock shown when the slot is hidden. Every setter stores its
 * value and calls ApplyProperties, which works out which child objects are active from Boost,
 * Count, Selected and Visible together, so the properties can be set in any order. Taps on the
 * icon and on the badge go through one pair of handlers: an empty slot raises PlusClicked and a
 * stocked one raises ItemClicked.
 */
namespace BubbleBirds5.View.Boosts
{
    using BubbleBirds5.Controller;
    using BubbleBirds5.Model.Boosts;
    using System;
    using UnityEngine;
    using CalveVel.Helpers.Singleton;

    public class BoostViewItem : MonoBehaviour
    {
        /// <summary>
        /// Raised on every assignment to Selected, even when the value does not change, including
        /// the false set in Awake.
        /// </summary>
        public event Action<BoostViewItem, bool> ItemSelectedChanged;

        public event Action<BoostViewItem> ItemClicked;

        public event Action<BoostViewItem> PlusClicked;

        /// <summary>
        /// ApplyProperties does not read this value; it only gates PlusClicked and ItemClicked.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;
                ApplyProperties();
            }
        }

        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;
                ApplyProperties();
            }
        }

        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                _selected = value;
                if (_selectedSprite != null)
                {
                    NGUITools.SetActive(_selectedSprite.cachedGameObject, Selected);
                }
                ApplyProperties();
                if (this.ItemSelectedChanged != null)
                {
                    this.ItemSelectedChanged(this, Selected);
                }
            }
        }

        public int Count
        {
            get
            {
                return _count;
            }
            set
            {
                // Only a changed value rewrites the label and refreshes the view, e.g. Count 0
                // shows "+" and Count 3 shows "3".
                if (_count != value)
                {
                    _count = value;
                    _countLabel.text = Count <= 0 ? "+" : Count.ToString("D");
                    ApplyProperties();
                }
            }
        }

        public Boost Boost
        {
            get
            {
                return _boost;
            }
            set
            {
                _boost = value;
                ApplyProperties();
            }
        }

        private void Awake()
        {
            UIEventListener.Get(_boostSprite.cachedGameObject).onClick = BoostItemOnClick;
            _countBackground.onClick.Add(new EventDelegate(CountOnClick));
            Selected = false;
        }

        /// <summary>
        /// With no stock, the badge raises PlusClicked when Enabled, whether or not the slot is
        /// Visible; with stock it behaves like an icon tap.
        /// </summary>
        private void CountOnClick()
        {
            if (Count <= 0)
            {
                if (Enabled && this.PlusClicked != null)
                {
                    this.PlusClicked(this);
                }
            }
            else
            {
                BoostItemOnClick(gameObject);
            }
        }

        /// <summary>
        /// Count &lt;= 0 goes to CountOnClick and Count &gt; 0 is handled here, so the two handlers
        /// never keep calling each other.
        /// </summary>
        private void BoostItemOnClick(GameObject go)
        {
            if (Count <= 0)
            {
                CountOnClick();
                return;
            }
            if (!Visible || !Enabled)
            {
                return;
            }
            PermanentSingleton<AudioManager>.Instance.PlayEffect(AudioManager.ClipType.TapButton, 1f, 1f, -1);
            if (this.ItemClicked != null)
            {
                this.ItemClicked(this);
            }
        }

        private void ApplyProperties()
        {
            if (Boost != null)
            {
                string name = Boost.Type.ToString();
                // Lower-cases the first letter of the boost type name to get the atlas sprite
                // name, e.g. a type named FireBall maps to "fireBall".
                _boostSprite.spriteName = string.Format("{0}{1}", name.ToLower()[0], name.Substring(1));
                _boostSprite.MarkAsChanged();
            }
            // The plus label and the count label never show together: both need Visible and not
            // Selected, then Count <= 0 shows the plus and Count > 0 shows the number. For
            // example, a visible, unselected slot with Count 2 shows only the count label.
            NGUITools.SetActive(_plusLabel.cachedGameObject, !Selected && Count <= 0 && Visible);
            NGUITools.SetActive(_countLabel.cachedGameObject, Visible && !(Selected || !(Count > 0)));
            NGUITools.SetActive(_countBackground.gameObject, Visible);
            NGUITools.SetActive(_boostSprite.cachedGameObject, Visible);
            // The lock is the inverse of Visible, so a hidden slot shows the lock in place of the
            // icon, badge and labels.
            NGUITools.SetActive(_lockGameObject, !Visible);
        }

        [SerializeField]
        private UISprite _selectedSprite;
        [SerializeField]
        private UIButton _countBackground;
        [SerializeField]
        private UILabel _countLabel;
        [SerializeField]
        private UILabel _plusLabel;
        [SerializeField]
        private UISprite _boostSprite;
        [SerializeField]
        private GameObject _lockGameObject;
        private bool _enabled;
        private bool _visible;
        private bool _selected;
        private int _count;
        private Boost _boost;
    }
}
