/*
 * Shows a fixed price on an NGUI label as "+N", looked up by the component's price type in a
 * static table that all instances share and that the first Awake fills.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BubbleBirds5.Settings
{
    public class UIPrice : MonoBehaviour
    {
        public TypePriceConstant type;
        public UILabel lbPrice;

        private static Dictionary<TypePriceConstant, int> prices = new Dictionary<TypePriceConstant, int>();

        private void Awake()
        {
            InitDictionary();
        }

        private void OnEnable ()
        {
            RefreshUI();
        }
	
        private void Reset()
        {
            lbPrice = GetComponent<UILabel>();
        }

        private void RefreshUI()
        {
            if (lbPrice != null)
            {
                // Throws if type has no entry; only connectFB (150) and inviteFriend (50) are
                // filled, so inviteFriend shows "+50".
                lbPrice.text = "+" + prices[type].ToString();
            }
        }

        private void InitDictionary()
        {
            // Later Awake calls return here, because Add would throw on the keys already present.
            if (prices.Count > 0)
                return;

            prices.Clear();
            prices.Add(TypePriceConstant.connectFB, 150);
            prices.Add(TypePriceConstant.inviteFriend, 50);
        }
    }
}
