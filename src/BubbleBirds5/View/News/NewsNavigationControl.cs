/*
 * A row of page-number labels for the news popup. Setting Current relabels the visible labels
 * around the chosen page, enlarges the active one and raises ChangeCurrent with the zero-based
 * page. Clicking a label parses its text and sets Current to that number minus one. Maximum holds
 * the page count, at least 1, and hides labels beyond it. It has to be set before Current so the
 * window is computed against the right count, which is the order NewsView uses.
 */
using System;
using System.Linq;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.Controller;

namespace BubbleBirds5.View.News
{
    /// <summary>
    /// Page navigation of the news
    /// </summary>
    public class NewsNavigationControl : MonoBehaviour
    {

        #region ChangeCurrent

        private Action<int> _changeCurrentAction;

        /// <summary>
        /// Changed current value event.
        /// </summary>
        public event Action<int> ChangeCurrent
        {
            add { _changeCurrentAction += value; }
            remove { _changeCurrentAction -= value; }
        }

        #endregion

        #region Required variables

        /// <summary>
        /// Font sizes used in SetCurrent: every shown label gets the normal size, and the current
        /// page gets the active size.
        /// </summary>
        [SerializeField]
        private int _normalFontSize;

        [SerializeField]
        private int _activeFontSize;

        [SerializeField]
        private UILabel _itemPrefab;

        [SerializeField]
        private UIGrid _itemsGrid;


        /// <summary>
        /// Page labels set up in the scene; their count caps how many page numbers show at once.
        /// </summary>
        [SerializeField]
        private UILabel[] _items;

        #endregion

        #region Properties
        private int _current;
        public int Current
        {
            get { return _current; }
            set
            {
                int old = _current;
                _current = value;
                // There is no equality check, so ChangeCurrent fires even when the value is
                // unchanged, and setting 0 again still reloads the page.
                SetCurrent(old, _current);
                if (_changeCurrentAction != null)
                {
                    _changeCurrentAction(Current);
                }
            }
        }


        private int _maximum = 1;
        public int Maximum
        {
            get { return _maximum; }
            set
            {
                _maximum = value;
                // Clamped to 1 so an empty news list still shows one page.
                if (_maximum < 1)
                {
                    _maximum = 1;
                }
                // Labels past the page count are hidden, and the grid is repositioned to close the
                // gaps.
                if (_maximum < _items.Length)
                {
                    //Disable unused items
                    //غیر فعال کردن ایتم های استفاده نشده
                    for (int i = _maximum; i < _items.Length; i++)
                    {
                        NGUITools.SetActive(_items[i].cachedGameObject, false);
                    }
                    _itemsGrid.Reposition();
                }

            }
        }


        public int VisibleCount
        {
            get
            {
                // The smaller of the page count and the label count; for example, 3 pages and 5
                // labels show 3.
                if (Maximum < _items.Length) //اگر تعداد صفحات کمتر از تعداد ایتم ها بود باید تعداد صفحات نمایش داده شود
                {
                    return Maximum;
                }
                return _items.Length;
            }
        }
        #endregion

        #region Monobehaviour

        private void Awake()
        {
            for (int i = 0; i < _items.Count(); i++)
            {
                // Assigned with = rather than +=, so this replaces any other click handler on
                // those labels.
                UIEventListener.Get(_items[i].cachedGameObject).onClick = ItemOnClick;
            }
        }
        #endregion

        #region Methods
        private void ItemOnClick(GameObject go)
        {
            PermanentSingleton<AudioManager>.Instance.PlayEffect(AudioManager.ClipType.TapButton, 1f, 1f, -1);
            UILabel label = go.GetComponent<UILabel>();
            if (label != null)
            {
                int current = 0;
                // Labels show one-based numbers; text that doesn't parse is ignored.
                if (int.TryParse(label.text, out current))
                {
                    Current = current - 1;
                }
            }
        }

        private void SetCurrent(int from, int to)
        {
            // The window is centred on Current, with half of VisibleCount (rounded down to even)
            // on each side. For example, with 10 pages, 5 labels and Current 6: min is 4 and max
            // is 8, the labels show 5 to 9, and 7 is enlarged.
            int min = Current - ((VisibleCount % 2 != 0 ? VisibleCount - 1 : VisibleCount) / 2);
            int max = Current + ((VisibleCount % 2 != 0 ? VisibleCount - 1 : VisibleCount) / 2);
            // Near the start the window is pinned to page 0: Current 1 gives min 0. Near the end
            // it is pinned to the last VisibleCount pages: Current 9 with 10 pages gives max 11,
            // so min becomes 5 and the labels show 6 to 10.
            if (min <= 0)
            {
                min = 0;
            }
            if (max >= Maximum)
            {
                min = Maximum - VisibleCount;
            }
            int index = 0;
            for (int i = min; i < (min + VisibleCount); i++)
            {
                // The "D" format gives plain digits.
                _items[index].text = (i + 1).ToString("D");
                _items[index].fontSize = _normalFontSize;
                if (i == to)
                {
                    _items[index].fontSize = _activeFontSize;
                }
                index++;
            }
        }
        #endregion

    }
}
