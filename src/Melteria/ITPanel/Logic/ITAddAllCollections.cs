/*
 * Debug button that grants one of each collection item type except none. It converts each enum
 * value to its reward type and applies that reward.
 */
using BubbleBirds5.Collections.Logic;
using BubbleBirds5.Collections.Logic.Converter;
using BubbleBirds5.Controller.Shop;
using CalveVel.Helpers.Singleton;

namespace Melteria.ITPanel.Logic
{
    public class ITAddAllCollections : ITButton
    {
        public ITAddAllCollections(string label)
        {
            Label = label;
        }

        public override bool IsAvaliable => true;

        private string _idTimer = string.Empty;

        protected override void OnClick()
        { 
            // Enum.GetValues returns every declared value, so a newly added item type is included
            // without changes here.
            foreach (var value in System.Enum.GetValues(typeof(CollectionItemType)))
            {
                var item = (CollectionItemType) value;
                if (item == CollectionItemType.none)
                    continue;
                
                PermanentSingleton<RewardApplyController>.Instance.ApplyReward(
                    item.ToRewardType(), 1);
            }
        }
    }
}
