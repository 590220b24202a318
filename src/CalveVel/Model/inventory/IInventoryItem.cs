using System;

using Boomlagoon.JSON;


namespace Calvevel.Model.inventory {
    public interface IInventoryItem {
        /// <summary>
        /// Items are keyed by MetaGameConsts.InventoryItemId.
        /// </summary>
        MetaGameConsts.InventoryItemId Id { get; }
        string LocalizationKey { get; }
        string Icon { get; }
        /// <summary>
        /// Count is settable, so the change listeners are the way other code learns about changes.
        /// </summary>
        int Count { get; set; }

        /// <summary>
        /// Init sets only the id; Parse then fills the rest from JSON.
        /// </summary>
        void Init(MetaGameConsts.InventoryItemId id);
        void Parse(JSONObject obj);

        /// <summary>
        /// Добавляет  обработчик   добавления либо   удаления предмета
        /// </summary>
        /// <param name="callback">
        /// Функция обработчи события
        /// первый параметр ид предмета, второй количество
        /// </param>
        void AddCountChangeListener(Action<MetaGameConsts.InventoryItemId, int> callback);
        void RemoveCountChangeListener(Action<MetaGameConsts.InventoryItemId, int> callback);
        /// <summary>
        /// Clears every listener, including ones added by other code.
        /// </summary>
        void ClearCountChangeListeners();

        JSONObject ToJson();
    }
}
