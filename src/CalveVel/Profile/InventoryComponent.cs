/*
 * Keeps a count for each inventory item id, read from and written to an "inventory" object in the
 * profile JSON. Init creates a zero-count entry for each enum value after the first and then lets
 * each item parse itself from that object. SetItem is the only writer of counts, and it reports
 * each write to registered listeners with the id's name and the new count. Merge raises each local
 * count to the other component's count when that one is higher. Clone rebuilds a new component
 * through SetItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Boomlagoon.JSON;
using Calvevel.Model.inventory;

namespace CalveVel.Profile
{
    /// <summary>
    /// Holds one item per non-first value of InventoryItemId; the first enum value is never stored,
    /// and SetItem also ignores Undefined.
    /// </summary>
    public class InventoryComponent : ProfileComponentBase
    {
        #region Private Field
        Action<IProfileComponent, string, object> _propertyChanged;
        Dictionary<MetaGameConsts.InventoryItemId, IInventoryItem> _inventory = new Dictionary<MetaGameConsts.InventoryItemId, IInventoryItem>();
        #endregion

        #region Public Properties
        public string SerializableName => "inventory";
        #endregion

        #region Public Method
        public override void Init(JSONObject profileObj)
        {
            // Clearing first means a repeated Init replaces the items instead of adding to them.
            _inventory.Clear();
            JSONObject inventoryObj = null;
            if (profileObj.ContainsKey(SerializableName))
            {
                inventoryObj = profileObj.GetObject(SerializableName);
            }

            MetaGameConsts.InventoryItemId[] itemArr = (MetaGameConsts.InventoryItemId[])Enum.GetValues(typeof(MetaGameConsts.InventoryItemId));
            int itemLength = itemArr.Length;
            // Starts at index 1, skipping the first enum value; ToJSON and Clone skip it the same
            // way.
            for (int i = 1; i < itemLength; i++)
            {
                // forseAdd makes sure the entry exists with count 0, so the Parse call below
                // always finds it. Each of these calls also reports a change with count 0 to any
                // listener already registered.
                SetItem(itemArr[i], 0, forseAdd:true);
                if (inventoryObj != null)
                {
                    // The whole inventory object is passed in, and picking this item's value out
                    // of it is left to the item's Parse.
                    _inventory[itemArr[i]].Parse(inventoryObj);
                }
            }
        }

        public IInventoryItem GetItem(MetaGameConsts.InventoryItemId item)
        {
            // Returns null for ids that were never added, such as Undefined or the first enum
            // value.
            if (_inventory.ContainsKey(item))
            {
                return _inventory[item];
            }
            return null;
        }

        public void SetItem(MetaGameConsts.InventoryItemId itemId, int count, bool forseAdd=true)
        {
            // Undefined is never stored and raises no change event.
            if (itemId == MetaGameConsts.InventoryItemId.Undefined)
                return;

            // When forseAdd is false and the id is absent, nothing is added, set or reported.
            if (!_inventory.ContainsKey(itemId))
            {
                if (forseAdd)
                {
                    InventoryItem item = new InventoryItem();
                    item.Init(itemId);
                    _inventory.Add(itemId, item);
                }
            }

            if (_inventory.ContainsKey(itemId))
            {
                _inventory[itemId].Count = count;
                // Listeners get the enum name as the property name and the new count, even when
                // the count did not change.
                _propertyChanged?.Invoke(this, itemId.ToString(), count);
            }
        }



        public override void ToJSON(JSONObject obj)
        {
            JSONObject inventoryObj = new JSONObject();
            MetaGameConsts.InventoryItemId[] itemArr = (MetaGameConsts.InventoryItemId[])Enum.GetValues(typeof(MetaGameConsts.InventoryItemId));
            int itemLength = itemArr.Length;
            for (int i = 1; i < itemLength; i++)
            {
                // Only stored items are written, each under its enum name with its count as the
                // value.
                if (_inventory.ContainsKey(itemArr[i]))
                {
                    inventoryObj.Add(itemArr[i].ToString(), _inventory[itemArr[i]].Count);
                }
            }
            obj.Add(SerializableName, inventoryObj);
        }

        public override ProfileComponentBase Clone()
        {
            InventoryComponent resultInventory = new InventoryComponent();
            MetaGameConsts.InventoryItemId[] itemArr = (MetaGameConsts.InventoryItemId[])Enum.GetValues(typeof(MetaGameConsts.InventoryItemId));
            int itemLength = itemArr.Length;
            for (int i = 1; i < itemLength; i++)
            {
                // The indexer throws if any id after the first is missing, so Init must have run
                // and ClearComponent must not have run since. The new component has no listeners
                // yet, so these calls report nothing.
                resultInventory.SetItem(itemArr[i], _inventory[itemArr[i]].Count);
            }

            return resultInventory;
        }

        public override void Merge(ProfileComponentBase other, bool force)
        {
            var inventoryComp = other as InventoryComponent;
            if (inventoryComp != null)
            {
                // The keys are copied to a list so the loop runs over a fixed set of ids; the
                // force flag is not read.
                var keys = new List<MetaGameConsts.InventoryItemId>(_inventory.Keys);
                var count = keys.Count;
                for (int i = 0; i < count; i++)
                {
                    // The other component must hold every id this one holds, or GetItem returns
                    // null and this line throws. With 3 here and 5 there the count becomes 5 and
                    // is reported; with 5 here and 3 there it stays 5.
                    if (inventoryComp.GetItem(keys[i]).Count > GetItem(keys[i]).Count)
                    {
                        SetItem(keys[i], inventoryComp.GetItem(keys[i]).Count);
                    }
                }
            }

        }

        public override void AddPropertyChangeAction(Action<IProfileComponent, string, object> action)
        {
            // Removing before adding keeps the same listener from being registered twice.
            _propertyChanged -= action;
            _propertyChanged += action;
        }

        public override void RemovePropertyChangeAction(Action<IProfileComponent, string, object> action)
        {
            _propertyChanged -= action;
        }

        public void ClearComponent()
        {
            // Afterwards GetItem returns null for every id and Clone throws until Init runs again.
            _inventory.Clear();
        }

        #endregion
    }

}
