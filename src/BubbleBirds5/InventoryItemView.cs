/*
 * Shows the count and icon of one inventory item and keeps them current. Init moves the
 * count-change listener from the old item to the new one, and OnDestroy removes it so a destroyed
 * view is not called back.
 */
using Calvevel.Model.inventory;
using static MetaGameConsts;
using UnityEngine;


namespace BubbleBirds5
{
    namespace Quest.View
    {
        public class InventoryItemView : MonoBehaviour 
        {
            [SerializeField]
            private UILabel _lbCountInventory;

            [SerializeField]
            private UISprite _iconInventory;

            IInventoryItem _curInventory;

            public void Init(IInventoryItem inventory)
            {
                // A null item leaves the view bound to whatever it showed before.
                if(inventory == null)
                {
                    return;
                }

                UnsubscribeFromInventoryChange();
                _curInventory = inventory;
                SubscribeOnInventoryChange();
                // Pushes the current values at once instead of waiting for the first change event.
                OnInventoryCountChange(_curInventory.Id, _curInventory.Count);
            }

            private void SubscribeOnInventoryChange()
            {
                // Removing before adding means the listener is never registered twice on the same
                // item.
                UnsubscribeFromInventoryChange();
                _curInventory.AddCountChangeListener(OnInventoryCountChange);
            }

            private void UnsubscribeFromInventoryChange()
            {
                if (_curInventory != null)
                {
                    _curInventory.RemoveCountChangeListener(OnInventoryCountChange);
                }
            }

            void OnDestroy()
            {
                UnsubscribeFromInventoryChange();
            }

            private void OnInventoryCountChange(InventoryItemId idInventory,int nCount)
            {
                // Both arguments are ignored; the label and sprite are read from the current item.
                _lbCountInventory.text = _curInventory.Count.ToString();
                _iconInventory.spriteName = _curInventory.Icon;
                _iconInventory.MarkAsChanged();
            }
        }
    }
}
