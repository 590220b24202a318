/*
 * Holds one configured pack: its id, the shop item ids to add and remove while it is shown, and
 * the UI type used to display it. Parse fills these from a JSON object.
 */
using System;
using Boomlagoon.JSON;

namespace BubbleBirds5.Offers.PurchasePack.Logic
{
    public class PackItem
    {
        private const string KEY_ID = "id";
        private const string KEY_REMOVE = "remove";
        private const string KEY_ADD = "add";
        private const string KEY_TYPE_UI = "typeUI";


        public PackItem()
        {
            IdPack = string.Empty;
            IdAddShopItem = string.Empty;
            IdRemoveShopItem = string.Empty;
            TypeUI = null;
        }


        public string IdPack { get; private set; }


        public string IdAddShopItem { get; private set; }


        public string IdRemoveShopItem { get; private set; }


        public Type TypeUI { get; private set; }


        /// <summary>
        /// Absent keys keep their current values, which start as empty strings and a null type. The
        /// typeUI string is resolved with Type.GetType, so a name that does not resolve leaves
        /// TypeUI null.
        /// </summary>
        public void Parse(JSONObject obj)
        {
            if (obj.ContainsKey(KEY_ID))
            {
                IdPack = obj.GetString(KEY_ID);
            }

            if (obj.ContainsKey(KEY_ADD))
            {
                IdAddShopItem = obj.GetString(KEY_ADD);
            }

            if (obj.ContainsKey(KEY_REMOVE))
            {
                IdRemoveShopItem = obj.GetString(KEY_REMOVE);
            }

            if (obj.ContainsKey(KEY_TYPE_UI))
            {
                string typeStr = obj.GetString(KEY_TYPE_UI);
                if (!string.IsNullOrEmpty(typeStr))
                {
                    TypeUI = Type.GetType(typeStr);
                }
            }
        }
    }
}
