/*
 * Builds a scrollable FAQ popup from an XML text asset named "FAQ" loaded from Resources, creating
 * one item per question and answer pair under a table. Init clears any existing items and rebuilds
 * the list, and Awake then numbers the items and subscribes to their Changed event. Each change,
 * and each show, starts a coroutine that waits for the end of the frame and then lays the table
 * and scroll view out again. The show and hide hooks collapse the answers, switch the popup object
 * and its children on and off, and set the scrollbar value.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using CalveVel.View.Popups;

namespace BubbleBirds5.View.Settings.FAQ
{
    /// <summary>
    /// ExecuteInEditMode makes Awake, and so Init, also run in the editor, rebuilding the items
    /// there.
    /// </summary>
    [ExecuteInEditMode]
    public class FAQView : PopupAnimated
    {
        [SerializeField] private UIButton _closeButton;
        [SerializeField] private UIScrollView _draggablePanel;
        [SerializeField] private UITable _uiTable;
        [SerializeField] private FAQItem _prefabFAQItem;
        [SerializeField] private Transform pointForCheck;
        private bool _downPressed;

        private bool _upPressed;
        /// <summary>
        /// Filled by Init in file order, so a list position is the same number Awake stores as the
        /// item's Index.
        /// </summary>
        [SerializeField] private List<FAQItem> _items;

        /// <summary>
        /// Builds the items from the FAQ file, then wires them.
        /// </summary>
        private void Awake()
        {
            UIEventListener.Get(_closeButton.gameObject).onClick = CloseButtonOnClick;
            Init();

            // Runs after Init, so each Index equals the item's position in the freshly rebuilt
            // list.
            var count = _items.Count;

            for (var i = 0; i < count; i++)
            {
                _items[i].Index = i;
                _items[i].Changed += FAQItemOnChanged;
            }
        }

        public void Init()
        {
            // DestroyImmediate removes old items at once rather than at frame end, so they don't
            // sit in the table beside the rebuilt ones.
            var allItems = transform.GetComponentsInChildren<FAQItem>();

            var len = allItems.Length;

            for (var i = 0; i < len; i++)
            {
                DestroyImmediate(allItems[i].gameObject);
            }

            if (_items == null)
            {
                _items = new List<FAQItem>();
            }
            else
            {
                _items.Clear();
            }

            // The asset is expected to hold an items element containing item elements, each with a
            // question element followed by an answer element.
            var reader = XmlReader.Create(new System.IO.MemoryStream(((TextAsset)Resources.Load("FAQ", typeof(TextAsset))).bytes));

            // The loop stops at the first node named "items" still current at the bottom check;
            // the opening tag is stepped past just below, so in practice this is the closing tag.
            while (true)
            {
                reader.Read();

                if (reader.IsStartElement() && reader.Name == "items")
                {
                    reader.Read();
                }

                if (reader.IsStartElement() && reader.Name == "item")
                {
                    reader.Read();
                    // ReadStartElement moves past whitespace to the next content node and throws
                    // XmlException if it isn't a question element; the answer element is checked
                    // the same way.
                    reader.ReadStartElement("question");
                    var question = reader.ReadContentAsString();
                    reader.ReadEndElement();
                    reader.ReadStartElement("answer");

                    var answer = reader.ReadContentAsString();
                    reader.ReadEndElement();

                    // Instantiates the prefab as a child of the table, so the table lays it out
                    // with the others.
                    var instance = NGUITools.AddChild(_uiTable.gameObject, _prefabFAQItem.gameObject);

                    var item = instance.GetComponent<FAQItem>();
                    item.Question = question;
                    item.Answer = answer;

                    _items.Add(item);

                    NGUITools.SetActive(instance, true);
                }

                if (reader.Name == "items")
                {
                    break;
                }
            }

            StartCoroutine(UpdatePosition(0));
        }

        private void FAQItemOnChanged(FAQItem faqItem, int index)
        {
            StartCoroutine(UpdatePosition(index));
        }

        /// <summary>
        /// Waiting for the end of the frame lets the item's new size show up in its widget bounds
        /// before they are measured.
        /// </summary>
        private IEnumerator UpdatePosition(int itemIndex)
        {
            yield return new WaitForEndOfFrame();

            var curBounds = NGUIMath.CalculateAbsoluteWidgetBounds(_items[itemIndex].transform);

            // Example: with 5 items, if item 2 changes and its bounds contain the check point,
            // items 3 and 4 are turned off, the table is laid out with items 0 to 2, and the
            // scrollbar is set to 1; then all items come back on.
            if (curBounds.Contains(pointForCheck.position) && itemIndex < _items.Count - 1)
            {
                for (var i = (itemIndex + 1); i < _items.Count; i++)
                {
                    NGUITools.SetActive(_items[i].gameObject, false);
                }

                _uiTable.Reposition();
                _draggablePanel.UpdateScrollbars();
                _draggablePanel.UpdatePosition();

                _draggablePanel.verticalScrollBar.value = 1f;

                for (var i = 0; i < _items.Count; i++)
                {
                    NGUITools.SetActive(_items[i].gameObject, true);
                }
            }

            _uiTable.Reposition();
            _draggablePanel.UpdateScrollbars();
            _draggablePanel.UpdatePosition();

            // For the last item the scrollbar is set to 1 after the final layout.
            if (itemIndex == _items.Count - 1)
                _draggablePanel.verticalScrollBar.value = 1f;
        }

        private void CloseButtonOnClick(GameObject go)
        {
            Hide();
        }

        public override void Show()
        {
            base.Show();
        }

        public override void BeforeShow()
        {
            // Each answer is collapsed, so the popup opens showing questions only.
            for (var i = 0; i < _items.Count; i++)
            {
                _items[i].HideAnswer();
            }

            NGUITools.SetActiveSelf(gameObject, true);
            NGUITools.SetActiveChildren(gameObject, true);

            StartCoroutine(UpdatePosition(0));

            // Set to 0.01 here; AfterShow sets it to 0 once the show has finished.
            _draggablePanel.verticalScrollBar.value = 0.01f;
        }

        public override void AfterShow()
        {
            base.AfterShow();
            _draggablePanel.verticalScrollBar.value = 0f;
        }

        public override void ShowAsync(System.Action<IPopup> callback)
        {
        }

        public override void Hide()
        {
            base.Hide();
        }

        public override void AfterHide()
        {
            base.AfterHide();
            // Reverses the order in BeforeShow, turning the children off before the popup object
            // itself.
            NGUITools.SetActiveChildren(gameObject, false);
            NGUITools.SetActiveSelf(gameObject, false);
        }

        public override void HideAsync(System.Action<IPopup> callback)
        {
        }

        public override void OnBackButtonClicked()
        {
            base.OnBackButtonClicked();
        }

        private void OnDestroy()
        {
            // Removes the handlers that Awake subscribed, for every item in the list.
            var count = _items.Count;

            for (var i = 0; i < count; i++)
            {
                _items[i].Changed -= FAQItemOnChanged;
            }
        }
    }
}
