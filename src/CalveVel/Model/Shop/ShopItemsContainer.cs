/*
 * Builds an in-memory shop catalogue from shop JSON. The catalogue is a dictionary of purchase
 * groups, each group holds a dictionary of tabs, and each tab holds an ordered list of shop items.
 * Create parses the groups array and converts group and tab names through static lowercase lookup
 * tables. Duplicates merge at every level: a repeated group merges its tabs, and a repeated tab
 * replaces items by Id. After parsing, a flat cache with one item per SKU serves GetAllItems and
 * the SKU and Id lookups; only Create and RemoveShopItem rebuild it. GetItems hands the group
 * dictionary to an item fabric built around the offers controller singleton.
 */
using System.Collections.Generic;
using Boomlagoon.JSON;
using UnityEngine;
using CalveVel.Helpers.Singleton;

namespace CalveVel.Model.Shop
{
    public class ShopItemsContainer
    {
        /// <summary>
        /// Group names in JSON match these members by lowercased name, so "normal_b" maps to
        /// Normal_B; none marks a group entry whose name could not be read.
        /// </summary>
        public enum PurchaseGroupType
        {
            none = 0,
            Normal = 1,
            Offers = 2,
            Normal_B = 3,
            Normal_C = 4,
        }

        /// <summary>
        /// Tab names also match by lowercased name; none is never stored as a tab, because
        /// GroupTabContainer.Parse skips it.
        /// </summary>
        public enum TabShopType
        {
            none = 0,
            Coins = 1,
            Offers = 2,
        }

        public sealed class PurchaseGroupConverter
        {
            public PurchaseGroupType type;
            public string strValue;
        }

        public sealed class TabShopConverter
        {
            public TabShopType type;
            public string strValue;
        }

        private static string KEY_GROUPS = "groups";
        private static string KEY_GROUP = "group";
        private static string KEY_TABS = "tabs";

        /// <summary>
        /// Static lookup tables shared by all instances, filled by the first constructor call and
        /// read by ConvertGroup and ConvertTab. Until some instance has been constructed, those two
        /// converters return only their defaults.
        /// </summary>
        private static List<PurchaseGroupConverter> _groupConverter = new List<PurchaseGroupConverter>();
        private static List<TabShopConverter> _tabConverter = new List<TabShopConverter>();

        /// <summary>
        /// Enumeration order of this map decides which item wins in the cache when several groups
        /// hold the same SKU.
        /// </summary>
        private Dictionary<PurchaseGroupType, GroupTabContainer> _groupPurchase = new Dictionary<PurchaseGroupType, GroupTabContainer>();
        private IShopItemFabric _shopItemFabric;
        /// <summary>
        /// Replaced with a new list on each rebuild rather than edited, so a caller still holding
        /// the list from GetAllItems keeps the older snapshot.
        /// </summary>
        private List<IShopItem> _cachAllShopItem = new List<IShopItem>();

        public ShopItemsContainer()
        {
            // The converter tables must be filled before Create parses any names, and Create
            // always constructs an instance first.
            InitConverter();
            SetShopItemFabric(new ShopItemFabric(PermanentSingleton<BubbleBirds5.Offers.Logic.OffersController>.Instance));
        }

        /// <summary>
        /// A container with no groups and an empty cache; each read of this property builds a fresh
        /// instance.
        /// </summary>
        public static ShopItemsContainer Empty
        {
            get
            {
                var itemsContainer = new ShopItemsContainer();
                return itemsContainer;
            }
        }

        public static ShopItemsContainer Create(string str)
        {
            var json = JSONObject.Parse(str);
            return Create(json);
        }

        public static ShopItemsContainer Create(JSONObject obj)
        {
            var itemsContainer = new ShopItemsContainer();
            // A missing groups key yields an empty container.
            if (obj.ContainsKey(KEY_GROUPS))
            {
                var groups = obj.GetArray(KEY_GROUPS);
                foreach (var curGroup in groups)
                {
                    var group = PurchaseGroupType.none;
                    var groupStr = string.Empty;
                    JSONArray shopTabs = null;
                    // A group entry without a name keeps none and is skipped below. An unknown
                    // name is not skipped, because ConvertGroup maps it to Normal, so "vip" lands
                    // in Normal.
                    if (curGroup.Obj.ContainsKey(KEY_GROUP))
                    {
                        groupStr = curGroup.Obj.GetString(KEY_GROUP);
                        group = ConvertGroup(groupStr);
                    }

                    if (group == PurchaseGroupType.none)
                    {
                        Debug.LogErrorFormat("Error parse Shop.json !!! No find group: {0}", groupStr);
                        continue;
                    }

                    // A group without a tabs key is still registered, with no tabs.
                    if (curGroup.Obj.ContainsKey(KEY_TABS))
                    {
                        shopTabs = curGroup.Obj.GetArray(KEY_TABS);
                    }

                    var groupTap = new GroupTabContainer();
                    groupTap.Parse(shopTabs);
                    // A second entry with the same group name merges its tabs into the first
                    // instead of replacing it.
                    itemsContainer.AddGroup(group, groupTap);
                }
            }

            // Built once after all groups are added, so the cache covers every merged group.
            itemsContainer.CachedAllShopItem();

            return itemsContainer;
        }

        /// <summary>
        /// Merges rather than overwrites: for an existing group, each incoming tab goes through
        /// GroupTabContainer.AddTab. The cache is not rebuilt here.
        /// </summary>
        public void AddGroup(PurchaseGroupType groupType, GroupTabContainer container)
        {
            if (_groupPurchase.ContainsKey(groupType))
            {
                _groupPurchase[groupType].AddTabs(container);
                // merge
            }
            else
            {
                _groupPurchase.Add(groupType, container);
            }
        }

        /// <summary>
        /// On the path without a fabric, the result is null when there is no Normal group. With a
        /// Normal group, GetTab creates and stores an empty tab if it is missing, so the result is
        /// then an empty sequence.
        /// </summary>
        public IEnumerable<IShopItem> GetItems(TabShopType type)
        {
            IEnumerable<IShopItem> res = null;

            if (_shopItemFabric != null)
            {
                res = _shopItemFabric.GetItems(_groupPurchase, type);
            }
            else
            {
                if (_groupPurchase.ContainsKey(PurchaseGroupType.Normal))
                {
                    var purch = _groupPurchase[PurchaseGroupType.Normal].GetTab(type);
                    if (purch != null)
                    {
                        res = purch.ShopItems;
                    }
                }
            }

            return res;
        }

        public IEnumerable<IShopItem> GetAllItems()
        {
            return _cachAllShopItem;
        }

        /// <summary>
        /// Linear scan of the cache where the first match wins.
        /// </summary>
        public IShopItem GetItemBySku(string sku)
        {
            foreach (var curItem in GetAllItems())
            {
                if (curItem.GetSKU() == sku)
                {
                    return curItem;
                }
            }

            return null;
        }

        /// <summary>
        /// Same scan by Id. The cache keeps only the first item per SKU, so an item that shares its
        /// SKU with an earlier one is not found here even if its Id differs.
        /// </summary>
        public IShopItem GetItemById(string id)
        {
            foreach (var curItem in GetAllItems())
            {
                if (curItem.Id == id)
                {
                    return curItem;
                }
            }

            return null;
        }

        /// <summary>
        /// Walks the tabs directly rather than the cache, so every item with the SKU is refreshed,
        /// including copies in other tabs and groups. The cache references the same items, so the
        /// lookups see the new info without a rebuild.
        /// </summary>
        public void RefreshShopItem(string sku, ShopItemInfo itemInfo)
        {
            foreach (var curPair in _groupPurchase)
            {
                var groupContainer = curPair.Value;
                if (groupContainer == null)
                {
                    Debug.LogErrorFormat("Error GetAllItems!!! Group {0} don`t have group container.", curPair.Key);
                    continue;
                }

                foreach (var curTab in groupContainer.Tabs.Values)
                {
                    if (curTab == null)
                        continue;

                    foreach (var curItem in curTab.ShopItems)
                    {
                        if (curItem.GetSKU() == sku)
                        {
                            curItem.ShopItemInfo.Refresh(itemInfo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every item with the SKU is removed from every tab of each group. The cache is rebuilt
        /// afterwards so lookups stop returning it.
        /// </summary>
        public void RemoveShopItem(string sku)
        {
            foreach (var curPair in _groupPurchase)
            {
                var groupContainer = curPair.Value;
                if (groupContainer == null)
                {
                    Debug.LogErrorFormat("Error GetAllItems!!! Group {0} doesn't have group container.", curPair.Key);
                    continue;
                }

                // A first pass over the group's deduplicated items tells whether the group holds
                // the SKU at all; groups without it are left untouched.
                IShopItem item = null;
                var allItems = groupContainer.GetAllItems();
                foreach (var curItem in allItems)
                {
                    if (curItem.GetSKU() == sku)
                    {
                        item = curItem;
                        break;
                    }
                }

                if (item != null)
                {
                    foreach (var curTab in groupContainer.Tabs.Values)
                    {
                        if (curTab != null)
                        {
                            // Iterates over a copy because removing from the list being enumerated
                            // would throw InvalidOperationException.
                            foreach (var tabItem in new List<IShopItem>(curTab.ShopItems))
                            {
                                if (tabItem.GetSKU() == sku)
                                {
                                    curTab.Remove(tabItem);
                                }
                            }
                        }
                    }
                }
            }

            // Rebuilding makes the removed SKU drop out of GetAllItems and both lookups.
            CachedAllShopItem();
        }

        /// <summary>
        /// Flattens every group's items into one list, keeping the first item per SKU. Example:
        /// group Normal with SKUs a and b plus group Offers with b and c gives a, b, c, where b is
        /// the Normal item if Normal is enumerated first.
        /// </summary>
        private void CachedAllShopItem()
        {
            var allItems = new List<IShopItem>();

            foreach (var curPair in _groupPurchase)
            {
                var groupContainer = curPair.Value;
                if (groupContainer == null)
                {
                    Debug.LogErrorFormat("Error GetAllItems!!! Group {0} don`t have group container.", curPair.Key);
                    continue;
                }

                foreach (var curItem in groupContainer.GetAllItems())
                {
                    var existing = allItems.Find(x => x.GetSKU() == curItem.GetSKU());
                    if (existing == null)
                    {
                        allItems.Add(curItem);
                    }
                }
            }

            _cachAllShopItem = allItems;
        }

        /// <summary>
        /// Dictionary does not override GetHashCode, so this follows the identity of the group map,
        /// not its contents.
        /// </summary>
        public override int GetHashCode()
        {
            return (_groupPurchase != null ? _groupPurchase.GetHashCode() : 0);
        }

        private void InitConverter()
        {
            // Both lists are static, so only the first constructed container fills them; later
            // instances return here.
            if (_groupConverter.Count > 0 && _tabConverter.Count > 0)
                return;

            _groupConverter.Clear();
            _tabConverter.Clear();

            foreach (var curEnum in System.Enum.GetValues(typeof(PurchaseGroupType)))
            {
                PurchaseGroupType group = (PurchaseGroupType) curEnum;
                // Keys are the enum names lowercased, and ConvertGroup and ConvertTab lowercase
                // their input, so JSON matching ignores case.
                _groupConverter.Add(new PurchaseGroupConverter()
                {
                    type = group,
                    strValue = group.ToString().ToLower(),
                });
            }

            foreach (var curEnum in System.Enum.GetValues(typeof(TabShopType)))
            {
                TabShopType tab = (TabShopType) curEnum;
                _tabConverter.Add(new TabShopConverter()
                {
                    type = tab,
                    strValue = tab.ToString().ToLower(),
                });
            }
        }

        private void SetShopItemFabric(IShopItemFabric fabric)
        {
            _shopItemFabric = fabric;
        }

        /// <summary>
        /// "Offers" and "OFFERS" both give Offers. Any name not in the table, including an empty
        /// string, gives Normal, while the string "none" gives none. A null input throws on
        /// ToLower.
        /// </summary>
        public static PurchaseGroupType ConvertGroup(string strValue)
        {
            strValue = strValue.ToLower();
            var converter = _groupConverter.Find(x => x.strValue == strValue);
            if (converter != null)
                return converter.type;

            return PurchaseGroupType.Normal;
        }

        /// <summary>
        /// Same lookup for tabs, but an unknown name gives none, which GroupTabContainer.Parse
        /// treats as a tab to skip.
        /// </summary>
        public static TabShopType ConvertTab(string strValue)
        {
            strValue = strValue.ToLower();
            var converter = _tabConverter.Find(x => x.strValue == strValue);
            if (converter != null)
                return converter.type;

            return TabShopType.none;
        }

        /// <summary>
        /// Ordered list of the items in one tab, kept unique by Id.
        /// </summary>
        public class TabPurchaseContainer
        {
            private List<IShopItem> _purchase = new List<IShopItem>();

            public TabPurchaseContainer()
            {
            }

            public IEnumerable<IShopItem> ShopItems
            {
                get { return _purchase; }
            }

            public IShopItem GetItemById(string id)
            {
                var item = _purchase.Find(x => x.Id == id);
                return item;
            }

            /// <summary>
            /// An item whose Id is already present replaces the old one in place, which keeps the
            /// list order. Example: [A(id 1), B(id 2)] plus B2 with id 2 gives [A, B2].
            /// </summary>
            private void AddItem(IShopItem shopItem)
            {
                var item = GetItemById(shopItem.Id);
                if (item == null)
                {
                    _purchase.Add(shopItem);
                }
                else
                {
                    var index = _purchase.IndexOf(item);
                    _purchase.RemoveAt(index);
                    _purchase.Insert(index, shopItem);
                }
            }

            /// <summary>
            /// Used when the same tab type arrives twice; items from the incoming container
            /// overwrite those with equal Ids.
            /// </summary>
            public void AddItems(TabPurchaseContainer container)
            {
                foreach (var curItem in container._purchase)
                {
                    AddItem(curItem);
                }
            }

            public void Remove(IShopItem shopItem)
            {
                if (_purchase.Contains(shopItem))
                {
                    _purchase.Remove(shopItem);
                }
            }

            /// <summary>
            /// tabItems may be null, which adds no items; a tab without an "items" key reaches here
            /// with null from GroupTabContainer.Parse.
            /// </summary>
            public void Parse(JSONArray tabItems)
            {
                if (tabItems == null)
                    return;

                foreach (var curValue in tabItems)
                {
                    // Items within one tab list also go through AddItem, so a repeated Id keeps
                    // only the later item, at the earlier position.
                    var item = ShopItemBase.Parse(curValue.Obj);
                    AddItem(item);
                }
            }
        }

        /// <summary>
        /// The tabs of one purchase group, keyed by tab type.
        /// </summary>
        public class GroupTabContainer
        {
            private static string KEY_TAB = "tab";
            private static string KEY_ITEMS = "items";

            private Dictionary<TabShopType, TabPurchaseContainer> _tabs = new Dictionary<TabShopType, TabPurchaseContainer>();

            public GroupTabContainer()
            {
            }

            /// <summary>
            /// Exposes the live dictionary; RefreshShopItem and RemoveShopItem reach tab items
            /// through it.
            /// </summary>
            public Dictionary<TabShopType, TabPurchaseContainer> Tabs
            {
                get { return _tabs; }
            }

            /// <summary>
            /// A new type stores the given container itself. An existing type copies the incoming
            /// items into the stored container by Id.
            /// </summary>
            public void AddTab(TabShopType type, TabPurchaseContainer container)
            {
                if (_tabs.ContainsKey(type))
                {
                    _tabs[type].AddItems(container);
                }
                else
                {
                    _tabs.Add(type, container);
                }
            }

            public void AddTabs(GroupTabContainer container)
            {
                foreach (var curTab in container._tabs)
                {
                    AddTab(curTab.Key, curTab.Value);
                }
            }

            /// <summary>
            /// Returns items of all tabs, keeping the first per SKU in tab enumeration order, so an
            /// item listed in both Coins and Offers appears once.
            /// </summary>
            public List<IShopItem> GetAllItems()
            {
                var allItems = new List<IShopItem>();

                foreach (var curPair in _tabs)
                {
                    var tabContainer = curPair.Value;
                    if (tabContainer == null)
                    {
                        Debug.LogErrorFormat("Error GetAllItems!!! Tab {0} don`t have tab container.", curPair.Key);
                        continue;
                    }

                    foreach (var curItem in tabContainer.ShopItems)
                    {
                        var existing = allItems.Find(x => x.GetSKU() == curItem.GetSKU());
                        if (existing == null)
                        {
                            allItems.Add(curItem);
                        }
                    }
                }

                return allItems;
            }

            /// <summary>
            /// Never returns null: a missing tab is created empty and stored, so reading a tab can
            /// add an entry to Tabs.
            /// </summary>
            public TabPurchaseContainer GetTab(TabShopType type)
            {
                if (_tabs.ContainsKey(type))
                {
                    return _tabs[type];
                }
                else
                {
                    var tab = new TabPurchaseContainer();
                    AddTab(type, tab);
                    return tab;
                }
            }

            /// <summary>
            /// Tabs that are missing or unknown are logged and skipped; a null shopTabs adds no tabs.
            /// </summary>
            public void Parse(JSONArray shopTabs)
            {
                if (shopTabs == null)
                    return;

                foreach (var curValue in shopTabs)
                {
                    var type = TabShopType.none;
                    var typeStr = string.Empty;
                    JSONArray tabItems = null;

                    // A tab without a name or with an unknown name stays none, and is logged and
                    // skipped below.
                    if (curValue.Obj.ContainsKey(KEY_TAB))
                    {
                        typeStr = curValue.Obj.GetString(KEY_TAB);
                        type = ConvertTab(typeStr);
                    }

                    if (type == TabShopType.none)
                    {
                        Debug.LogErrorFormat("Error parse Shop.json !!! No find tab: {0}", typeStr);
                        continue;
                    }

                    if (curValue.Obj.ContainsKey(KEY_ITEMS))
                    {
                        tabItems = curValue.Obj.GetArray(KEY_ITEMS);
                    }

                    var tab = new TabPurchaseContainer();
                    tab.Parse(tabItems);
                    // A repeated tab name within the same group merges into the first through
                    // AddTab.
                    AddTab(type, tab);
                }
            }
        }
    }
}
