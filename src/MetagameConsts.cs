/*
 * Constants for one metagame event: its UID and display id, a prefs key, format strings filled
 * through string.Format, the id of the last quest, and inventory item ids mapped to localization
 * keys.
 */
using System.Collections.Generic;

public class MetaGameConsts
{
    public const string MetagameUID = "Easter_Day_20_03_18";
    public const string MetagameId = "Easter Day";
    public const string PrefsComponentKey = "MetaComponents";
    public const string MetagameMapST = "meta_map_{0}";
    public const string MetagameLocationST = "meta_location_{0}";

    public const string MetagameLastQuestId = "Quest_ED_Q_13_publishCard";

    public enum InventoryItemId
    {
        /// <summary>
        /// Undefined is 0, so a default value means no item; it has no entry in
        /// InventoryLocalizationKeys, and indexing the dictionary with it throws.
        /// </summary>
        Undefined = 0,
        Sprout,
        Cocoa,
        Water,
        Hammer,
        Lumber,
        Berries,
        EasterEgg
    }

    public static readonly Dictionary<InventoryItemId, string> InventoryLocalizationKeys = new Dictionary<InventoryItemId, string>
    {
        {MetaGameConsts.InventoryItemId.Sprout, "ED_sprout"},
        {MetaGameConsts.InventoryItemId.Cocoa, "ED_cocoa"},
        {MetaGameConsts.InventoryItemId.Water, "ED_water"},
        {MetaGameConsts.InventoryItemId.Hammer, "ED_hammer"},
        {MetaGameConsts.InventoryItemId.Lumber, "ED_lumber"},
        {MetaGameConsts.InventoryItemId.Berries, "ED_berries"},
        {MetaGameConsts.InventoryItemId.EasterEgg, "ED_easteregg"}
    };
}
