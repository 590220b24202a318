/*
 * Keeps one count per collection item type. AddItems and RemoveItems both go through SetCount,
 * which stores the new count and then notifies the property-change handlers (item name, count) and
 * ItemsUpdated. Init replaces all counts from the saved object, and ToJSON writes them back under
 * the same names. Clone copies the counts but no handlers. Merge and Init change counts without
 * any notification.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using BubbleBirds5.Collections.Logic;

namespace CalveVel.Profile
{
    /// <summary>
    /// Counts the collection items the player holds, by item type; saved under "collections" as
    /// item name to count.
    /// </summary>
    public class CollectionsComponent : ProfileComponentBase
    {
        /// <summary>
        /// A type that was never set has no entry, and GetItemsCount reads it as zero.
        /// </summary>
        private readonly Dictionary<CollectionItemType, int> _items = new Dictionary<CollectionItemType, int>();

        /// <summary>
        /// Handlers get this component, the item type name and the new count.
        /// </summary>
        private event Action<IProfileComponent, string, object> _propertyChanged;

        public event Action ItemsUpdated;

        public CollectionsComponent()
        {
            ComponentType = ComponentTypeEnum.Serializibale;
        }

        public string SerializableName
        {
            get { return "collections"; }
        }

        public int GetItemsCount(CollectionItemType itemType)
        {
            int count;
            return _items.TryGetValue(itemType, out count) ? count : 0;
        }

        public void AddItems(CollectionItemType itemType, int number)
        {
            // No upper limit is applied; for example, a count of 3 plus 2 stores 5.
            SetCount(itemType, GetItemsCount(itemType) + number);
        }

        /// <summary>
        /// The count never goes below zero.
        /// </summary>
        public void RemoveItems(CollectionItemType itemType, int number)
        {
            // Example: a count of 2 minus 5 stores 0. A type that had no entry gets a stored zero,
            // which ToJSON then writes.
            SetCount(itemType, Math.Max(0, GetItemsCount(itemType) - number));
        }

        public override void Init(JSONObject profileObj)
        {
            JSONObject obj = profileObj.GetObject(SerializableName);
            if (obj == null)
            {
                // Without a saved "collections" object, the current counts are kept instead of
                // cleared.
                return;
            }
            _items.Clear();
            foreach (KeyValuePair<string, JSONValue> pair in obj)
            {
                CollectionItemType itemType;
                // Names that do not parse are skipped, so they are lost at the next save.
                // Enum.TryParse is case-sensitive here and also accepts a numeric string.
                if (Enum.TryParse(pair.Key, out itemType))
                {
                    // A fractional saved number is cut to its whole part.
                    _items[itemType] = (int)pair.Value.Number;
                }
            }
        }

        public override void ToJSON(JSONObject obj)
        {
            JSONObject itemsObj = new JSONObject();
            foreach (KeyValuePair<CollectionItemType, int> pair in _items)
            {
                // Enum names are written as keys, which is the form Init parses back.
                itemsObj.Add(pair.Key.ToString(), pair.Value);
            }
            obj.Add(SerializableName, itemsObj);
        }

        public override ProfileComponentBase Clone()
        {
            // The copy gets no handlers, so changing it notifies nobody.
            var copy = new CollectionsComponent();
            foreach (KeyValuePair<CollectionItemType, int> pair in _items)
            {
                copy._items[pair.Key] = pair.Value;
            }
            return copy;
        }

        /// <summary>
        /// Keeps the larger count of each item, unless force makes the other copy win.
        /// </summary>
        public override void Merge(ProfileComponentBase other, bool force)
        {
            var collections = other as CollectionsComponent;
            if (collections == null)
            {
                return;
            }
            foreach (KeyValuePair<CollectionItemType, int> pair in collections._items)
            {
                // Example: local count 4 against other count 2 keeps 4, but with force the local
                // count becomes 2. Types present only locally are left untouched.
                if (force || pair.Value > GetItemsCount(pair.Key))
                {
                    _items[pair.Key] = pair.Value;
                }
            }
        }

        public override void AddPropertyChangeAction(Action<IProfileComponent, string, object> action)
        {
            // Removing the handler before adding it keeps it registered only once, however many
            // times it is added.
            _propertyChanged -= action;
            _propertyChanged += action;
        }

        public override void RemovePropertyChangeAction(Action<IProfileComponent, string, object> action)
        {
            _propertyChanged -= action;
        }

        private void SetCount(CollectionItemType itemType, int count)
        {
            _items[itemType] = count;
            // Handlers are notified even when the new count equals the old one.
            if (_propertyChanged != null)
            {
                _propertyChanged(this, itemType.ToString(), count);
            }
            if (ItemsUpdated != null)
            {
                ItemsUpdated();
            }
        }
    }
}
