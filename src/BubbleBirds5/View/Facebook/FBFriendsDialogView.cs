/*
 * A popup for picking Facebook friends, with one tab view per friend list type. SetData finds the
 * tab for a list type, switches to it the same way a tab click does, fills it with users and
 * enables it. BeforeShow deactivates every tab object, and SetData reactivates the one it fills.
 * The select-all toggle applies to the active tab, and item changes feed back into the toggle with
 * its handler detached. Done collects the selected users from every tab, raises Done and then
 * Close, and hides. AfterHide clears and disables all tabs again.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.Controller;
using I2.Loc;
using CalveVel.Users.Facebook;
using CalveVel.View.Popups;
using UnityEngine;

namespace BubbleBirds5.View.Facebook
{
    /// <summary>
    /// Диалоговое окно с друзьями (с выбором друзей)
    /// </summary>
    public class FBFriendsDialogView : PopupAnimated
    {
        #region Serialize fields

        [SerializeField]
        private UILabel _titleLabel;

        [SerializeField]
        private UIButton _closeButton;

        [SerializeField]
        private UIButton _doneButton;

        [SerializeField]
        private UIInput _searchInput;

        [SerializeField]
        private UIWidget _searchPanel;

        [SerializeField]
        private UIToggle _selectAllToggle;

        [SerializeField]
        private UITable _tabsTable;

        /// <summary>
        /// Every tab view. SetData looks a tab up by FriendsListType, and ResetActiveTab falls back
        /// to index 0, so this list must not be empty.
        /// </summary>
        [SerializeField]
        private List<FBDialogTabView> _tabs;

        /// <summary>
        /// The tab that the search filter and select-all act on. SearchOnChange and the item-change
        /// handler read it directly, so a tab must be active before they fire.
        /// </summary>
        [SerializeField]
        private FBDialogTabView _activeTab;

        [SerializeField]
        private UILabel _okButtonLabel;

        #endregion

        #region Fields

        /// <summary>
        /// A reused result buffer: Done handlers receive this same list instance, and the next Done
        /// press clears it.
        /// </summary>
        private List<FBUserInfo> _selectableUsers;

        /// <summary>
        /// Lets Init run its subscriptions once, though both Awake and SetData call it.
        /// </summary>
        private bool _isInit;

        /// <summary>
        /// Kept as a field so this exact delegate can be removed and re-added around code-driven
        /// toggle changes.
        /// </summary>
        private EventDelegate selectEventDelegate;

        #endregion

        #region Events

        public virtual event Action Close;

        /// <summary>
        /// Raised only from the Done button, with the users selected across all tabs, before Close.
        /// </summary>
        public virtual event Action<List<FBUserInfo>> Done;

        #endregion

        #region Properties

        public string Title
        {
            get { return _titleLabel.text; }
            set { _titleLabel.text = value; }
        }

        public string OkButtonLabel
        {
            get { return _okButtonLabel.text; }
            set { _okButtonLabel.text = value; }
        }

        #endregion

        #region MonoBehaviour methods

        private void Awake()
        {
            Init();
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Invited and App both show the search panel and hide the tab strip, and All does the
        /// reverse. Any other value leaves both as they are.
        /// </summary>
        public void SetViewType(FriendsListType type)
        {
            switch (type)
            {
                case FriendsListType.Invited:
                    NGUITools.SetActive(_searchPanel.gameObject, true);
                    NGUITools.SetActive(_tabsTable.gameObject, false);

                    break;
                case FriendsListType.App:
                    NGUITools.SetActive(_searchPanel.gameObject, true);
                    NGUITools.SetActive(_tabsTable.gameObject, false);

                    break;
                case FriendsListType.All:
                    NGUITools.SetActive(_searchPanel.gameObject, false);
                    NGUITools.SetActive(_tabsTable.gameObject, true);

                    break;
            }
        }

        private void Init()
        {
            if (_isInit)
            {
                return;
            }

            selectEventDelegate = new EventDelegate(SelectAllOnChange);

            foreach (var fbDialogTabView in _tabs)
            {
                fbDialogTabView.TabClicked += TabOnTabClicked;
                fbDialogTabView.SelectedItem += FBFriendsDialogViewItemOnSelectedChanged;
            }

            _closeButton.onClick.Add(new EventDelegate(CloseButtonOnClick));

            _doneButton.onClick.Add(new EventDelegate(DoneButtonOnClick));

            _searchInput.onChange.Add(new EventDelegate(SearchOnChange));

            _selectAllToggle.onChange.Add(selectEventDelegate);

            // Every tab starts disabled, and only SetData enables one, which is what
            // ResetActiveTab checks.
            for (int i = 0; i < _tabs.Count; ++i)
            {
                _tabs[i].Enabled = false;
            }

            // The search field's label, if it has one, gets the localized search text.
            var text = _searchInput.GetComponent<UILabel>();
            if (text != null)
            {
                text.text = ScriptLocalization.Get("CommonView/Search");
            }

            _isInit = true;
        }

        private void SelectAllOnChange()
        {
            AudioManager.Instance.PlayEffect(AudioManager.ClipType.TapButton);
            if (_activeTab != null)
            {
                _activeTab.SelectAll(_selectAllToggle.value);
            }
        }

        private void SearchOnChange()
        {
            // Only a value that begins with a space is trimmed, and then at both ends. For
            // example, " bob " filters as "bob", while "bob " keeps its trailing space.
            _activeTab.Filter = !_searchInput.value.StartsWith(" ") ? _searchInput.value : _searchInput.value.Trim();
        }

        /// <summary>
        /// Clears the old tab's filter and deactivates it, then activates the new tab with an empty
        /// filter and an empty search box.
        /// </summary>
        private void TabOnTabClicked(FBDialogTabView fbDialogTabView)
        {
            if (_activeTab != null)
            {
                _activeTab.Filter = string.Empty;
                _activeTab.Active = false;
            }

            _activeTab = fbDialogTabView;
            _activeTab.Filter = string.Empty;
            _activeTab.Active = true;

            _searchInput.value = string.Empty;

            // The toggle is set with its handler detached, so the sync does not call SelectAll on
            // the tab and overwrite its individual selections.
            _selectAllToggle.onChange.Remove(selectEventDelegate);
            _selectAllToggle.value = _activeTab.SelectedAll;
            _selectAllToggle.onChange.Add(selectEventDelegate);
        }

        private void CloseButtonOnClick()
        {
            if (Close != null)
            {
                Close();
            }
            Hide();
        }

        /// <summary>
        /// Builds the result from every tab, enabled or not, and skips any tab whose SelectedItems
        /// is null.
        /// </summary>
        private void DoneButtonOnClick()
        {
            if (_selectableUsers == null)
            {
                _selectableUsers = new List<FBUserInfo>();
            }
            else
            {
                _selectableUsers.Clear();
            }

            for (int i = 0; i < _tabs.Count; i++)
            {
                var selectedItems = _tabs[i].SelectedItems;
                if (selectedItems != null)
                {
                    _selectableUsers.AddRange(selectedItems);
                }
            }

            if (Done != null)
            {
                Done(_selectableUsers);
            }

            if (Close != null)
            {
                Close();
            }

            // Both Done and Close fire before Hide, so handlers still see the tabs' selections
            // before AfterHide clears them.
            Hide();
        }

        /// <summary>
        /// Keeps the select-all toggle in step with the active tab after a single item changes;
        /// this sets the value with its handler detached.
        /// </summary>
        private void FBFriendsDialogViewItemOnSelectedChanged(FBFriendsDialogViewItem fbFriendsDialogViewItem, bool b)
        {
            _selectAllToggle.onChange.Remove(selectEventDelegate);
            _selectAllToggle.value = _activeTab.SelectedAll;
            _selectAllToggle.onChange.Add(selectEventDelegate);
        }


        /// <summary>
        /// Calls Init so the handlers exist even if Awake has not run yet. The type must match some
        /// tab's FriendsListType, because Find returns null otherwise.
        /// </summary>
        public void SetData(FriendsListType type, List<FBUserInfo> users)
        {
            Init();

            var tab = _tabs.Find(x => x.FriendsListType == type);

            // The tab becomes active, with its filter and search reset, before it receives its
            // users.
            TabOnTabClicked(tab);

            tab.SetFriends(users);
            tab.Enabled = true;
            NGUITools.SetActive(tab.gameObject, true);
        }

        /// <summary>
        /// Activates the first enabled tab in list order, or _tabs[0] if none is enabled. For
        /// example, tabs [disabled, enabled, enabled] pick index 1.
        /// </summary>
        public void ResetActiveTab()
        {
            for (int i = 0; i < _tabs.Count; i++)
            {
                if (!_tabs[i].Enabled)
                {
                    continue;
                }

                TabOnTabClicked(_tabs[i]);
                return;
            }

            TabOnTabClicked(_tabs[0]);
        }

        private void Clear()
        {
            foreach (var fbDialogTabView in _tabs)
            {
                fbDialogTabView.Clear();
            }
        }

        public override void Show()
        {
            base.Show();
        }

        /// <summary>
        /// Resets the toggle and all tabs, activates the popup object, and hides each tab object
        /// until SetData shows it.
        /// </summary>
        public override void BeforeShow()
        {
            _selectAllToggle.value = false;
            Clear();

            NGUITools.SetActive(gameObject, true);

            foreach (var fbDialogTabView in _tabs)
            {
                if (fbDialogTabView.ItemsScrollView != null && fbDialogTabView.ItemsScrollView.verticalScrollBar != null)
                {
                    // AfterShow later sets the same scrollbars to 0, so each one sees a changed
                    // value between the two calls.
                    fbDialogTabView.ItemsScrollView.verticalScrollBar.value = 0.01f;
                }

                NGUITools.SetActive(fbDialogTabView.gameObject, false);
            }
        }

        public override void AfterShow()
        {
            foreach (var fbDialogTabView in _tabs)
            {
                if (fbDialogTabView.ItemsScrollView != null && fbDialogTabView.ItemsScrollView.verticalScrollBar != null)
                {
                    fbDialogTabView.ItemsScrollView.verticalScrollBar.value = 0f;
                }
            }
        }

        public override void Hide()
        {
            base.Hide();
        }

        /// <summary>
        /// Disables every tab after clearing it, so the next show starts with no tab enabled.
        /// </summary>
        public override void AfterHide()
        {
            base.AfterHide();

            _selectAllToggle.value = false;

            NGUITools.SetActive(gameObject, false);

            for (int i = 0; i < _tabs.Count; i++)
            {
                _tabs[i].Clear();
                _tabs[i].Enabled = false;
            }
        }

        /// <summary>
        /// Detaches from every tab and drops all Close and Done subscribers.
        /// </summary>
        private void OnDestroy()
        {
            foreach (var fbDialogTabView in _tabs)
            {
                fbDialogTabView.TabClicked -= TabOnTabClicked;
                fbDialogTabView.SelectedItem -= FBFriendsDialogViewItemOnSelectedChanged;
            }

            Close = null;
            Done = null;
        }

        #endregion
    }

}
