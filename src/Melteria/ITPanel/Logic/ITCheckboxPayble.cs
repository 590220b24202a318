/*
 * A debug toggle that mirrors the shop manager's payable-user flag: the checkbox starts from
 * IsUserPayable and each change is written back through SetPayble.
 */
using UnityEngine;

using CalveVel.Helpers.Singleton;
using CalveVel.Controller;

namespace Melteria.ITPanel.Logic
{
    public class ITCheckboxPayble : ITCheckbox
    {
        public ITCheckboxPayble(string label)
        {
            Label = label;
        }

        public override bool IsAvaliable
        {
            get { return true; }
        }

        protected override bool InitValue
        {
            get { return PaybleValue; }
        }

        bool PaybleValue
        {
            get { return PermanentSingleton<ShopManager>.Instance.IsUserPayable; }
            set
            {
                // SetPayble is called only on an actual change; toggling to the value already held
                // does nothing.
                if (value != PaybleValue)
                {
                    PermanentSingleton<ShopManager>.Instance.SetPayble(value);    
                }
            }
        }


        protected override void OnChangeValue(bool val)
        {
            PaybleValue = val;
        }
    }
}
