/*
 * Base view for a starter pack entry. It lists the pack ids it can show, toggles its GameObject
 * through NGUI, and leaves SetPack for subclasses to fill.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CalveVel.Model.Shop;

namespace  BubbleBirds5.Shop.View
{
    public class StarterPackItemBase : MonoBehaviour
    {
       
        [SerializeField]
        private List<string> _compatiblePack = new List<string>();


        public bool IsCompatablePack(string idPack)
        {
            return _compatiblePack.Contains(idPack);
        }

        public void SetActive(bool val)
        {
            NGUITools.SetActive(this.gameObject, val);
        }

        public virtual void SetPack(IShopItem dataPack)
        {

        }
    }
}
