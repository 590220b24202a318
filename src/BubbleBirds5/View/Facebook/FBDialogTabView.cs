/*
 * A single tab of a friend picker. It spawns one list item per user from a prefab and keeps a list
 * of the users currently ticked. It hides items whose name does not contain the filter text, and
 * reports clicks on its label and selection changes through events. SetFriends reuses items
 * matched by user ID, adds new ones, then lays out the grid again; Clear unhooks, unticks and
 * destroys the items. Selection changes arrive from each item's SelectedChanged event, or from
 * SelectAll, in ItemOnSelectedChanged, which updates _selectedItems and forwards SelectedItem.
 */
using System;
using System.Collections.Generic;

using BubbleBirds5.Controller;
using BubbleBirds5.Logger;

using UnityEngine;

using CalveVel.Controller;
using CalveVel.Helpers;
using CalveVel.Helpers.Singleton;
using CalveVel.Users.Facebook;

using Melteria.Logger.Logic.LogProvider;

namespace BubbleBirds5.View.Facebook {
  public class
FBDialogTabView
: MonoBehaviour {
  [SerializeField]
  private UIWidget          _tabWidget;

  [SerializeField]
  private UILabel           _tabLabel;

  [SerializeField]
  private FBFriendsDialogViewItem
  _fbFriendsDialogViewItemPrefab;

  [SerializeField]
  private UIGrid            _itemsGrid;

  [SerializeField]
  private UIScrollView      _itemsScrollView;

  [SerializeField]
  private GameObject        _tabBodyGameObject;

  [SerializeField]
  private List<FBFriendsDialogViewItem>
  _items;

  /// <summary>
  /// Created lazily on the first selection change, so SelectedItems returns null until something
  /// has been ticked or unticked.
  /// </summary>
  private List<FBUserInfo>  _selectedItems;

  [SerializeField]
  private FriendsListType   _friendsListType;

  [SerializeField]
  private int               _number;

  private bool              _active;
  private bool              _enabled;
  private string            _filter = string.Empty;
  public
  event  Action<FBFriendsDialogViewItem, bool>
  SelectedItem;

  public
  event  Action<FBDialogTabView>    TabClicked;

  public
  UIScrollView          ItemsScrollView {
                          get {
                            return _itemsScrollView;
                          }
                        }

  public
  IEnumerable<FBUserInfo>
  SelectedItems         {
                          get {
                            return _selectedItems;
                          }
                        }

  public
  bool                  SelectedAll {
                          get {
                            // Compares counts only, so items hidden by the filter count too: with
                            // 10 items and all 10 ticked this is true even if the filter shows 3.
                            return
                              (_selectedItems != null &&
                               _selectedItems.Count == _items.Count);
                          }
                        }

  public
  FriendsListType
  FriendsListType       {
                          get {
                            return _friendsListType;
                          }
                        }

  public
  bool                  Active {
                          get {
                            return _active;
                          }

                          set {
                            _active = value;

                            // Both Active and Enabled drive the tab widget's game object, so
                            // whichever was set last decides whether it shows.
                            NGUITools.SetActive(_tabBodyGameObject, _active);

                            NGUITools.SetActive(_tabWidget.gameObject, _active);
                          }
                        }

  public
  bool                  Enabled {
                          get {
                            return _enabled;
                          }

                          set {
                            _enabled = value;

                            NGUITools.SetActive(_tabWidget.gameObject, _enabled);
                            NGUITools.SetActive(_tabLabel.gameObject, _enabled);
                          }
                        }

  public
  string                Filter {
                          get {
                            return _filter;
                          }

                          set {
                            _filter = value;

                            // Matching is case-insensitive because both sides are lowered; an
                            // empty filter shows every item that has a user, and items with no
                            // User stay hidden.
                            for (int i = 0; i < _items.Count; i++) {
                              var d = _items[i].User;

                              NGUITools.SetActive(_items[i].gameObject,
                                                  (d != null &&
                                                   d.Name.ToLower()
                                                    .Contains(_filter.ToLower())));
                            }

                            // The grid is repositioned after hiding items so it closes the gaps,
                            // and the scroll view goes back to its start.
                            _itemsGrid.Reposition();
                            _itemsScrollView.ResetPosition();
                          }
                        }

  private void
  Awake() {
    // The label's game object acts as the tab's button.
    UIEventListener
      .Get(_tabLabel.cachedGameObject)
      .onClick +=
      new UIEventListener.VoidDelegate(TabOnClick);
  }

  private void
  TabOnClick(GameObject go) {
    PermanentSingleton<AudioManager>
      .Instance
      .PlayEffect(AudioManager.ClipType.TapButton,
                  1f, 1f, -1);

    if (TabClicked != null) {
      TabClicked(this);
    }
  }

  public void
  Reset() {
    _itemsGrid.Reposition();
    _itemsScrollView.ResetPosition();
    // Besides the immediate layout, this asks the grid to lay out again on its next update.
    _itemsGrid.repositionNow = true;
  }

  public void
  Clear() {
    _filter = string.Empty;
    
    for (int i = 0; i < _items.Count; i++) {
      // The handler is removed first so events the item raises while being unticked or destroyed
      // no longer reach this tab.
      _items[i].SelectedChanged -=
        new Action<FBFriendsDialogViewItem, bool>(ItemOnSelectedChanged);
      
      _items[i].Selected = false;

      // Unity destroys the object at the end of the frame; the list is cleared right after, so the
      // tab drops its references at once.
      Destroy(_items[i].gameObject);
    }
    
    _items.Clear();
    
    if (_selectedItems != null) {
      _selectedItems.Clear();
    }
  }

  public void
  SetFriends(List<FBUserInfo> users) {
    // Only the stored text is reset; the Filter setter is not run, so item visibility is not
    // recomputed here.
    _filter = string.Empty;
    
    if (_items == null) {
      _items = new List<FBFriendsDialogViewItem>();
    }
    
    for (int i = 0; i < users.Count; i++) {
      // Items are matched by user ID, so calling twice with the same 5 users keeps 5 items,
      // updating their User in place and keeping their tick state. Items whose users are missing
      // from the new list are kept.
      var item =
        _items.Find(x => x.User != null && x.User.ID == users[i].ID);
      
      if (item != null) {
        item.User = users[i];
        
        continue;
      }

      var itemGameObject =
        NGUITools.AddChild(_itemsGrid.gameObject,
                           _fbFriendsDialogViewItemPrefab.gameObject);

      item = itemGameObject.GetComponent<FBFriendsDialogViewItem>();

      // Only spawned objects carrying the item component get wired to the handler and tracked in
      // _items.
      if (item != null) {
        item.Selected = false;

        item.User     = users[i];

        item.SelectedChanged +=
          new Action<FBFriendsDialogViewItem, bool>(ItemOnSelectedChanged);
        
        _items.Add(item);
      }
    }

    Reset();
  }

  public void
  SelectAll(bool state) {
    for (int i = 0; i < _items.Count; i++) {
      _items[i].Selected = state;

      // The handler is called directly, so every item, filtered out or not, updates _selectedItems
      // and the SelectedItem listeners.
      ItemOnSelectedChanged(_items[i], state);
    }
  }

  private void
  ItemOnSelectedChanged(FBFriendsDialogViewItem fbFriendsDialogViewItem,
                        bool b) {
    if (_selectedItems == null) {
      _selectedItems = new List<FBUserInfo>();
    }

    if (b) {
      // An entry is added only when no entry with the same ID exists, so repeated ticks keep one
      // entry per user.
      if (_selectedItems.FindIndex(x =>
          x.ID == fbFriendsDialogViewItem.User.ID) < 0) {
        _selectedItems.Add(fbFriendsDialogViewItem.User);
      }
    } else {
      if (_selectedItems.FindIndex(x =>
          x.ID == fbFriendsDialogViewItem.User.ID) >= 0) {
        _selectedItems.Remove(fbFriendsDialogViewItem.User);
      }
    }
    
    // This is forwarded for every call, even when the list did not change.
    if (SelectedItem != null) {
      SelectedItem(fbFriendsDialogViewItem, b);
    }
  }

  /// <summary>
  /// Items are unhooked and destroyed along with the tab.
  /// </summary>
  private void
  OnDestroy() {
    Clear();
  }
} 

}
