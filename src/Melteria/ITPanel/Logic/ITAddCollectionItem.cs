/*
 * Debug button that grants a fixed count of one collection item through the reward controller,
 * tagged with a debug place and analytics message. Its label shows the count, the item and how
 * many of that item the profile holds.
 */
using BubbleBirds5.Collections.Logic;
using BubbleBirds5.Collections.Logic.Converter;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Shop;
using CalveVel.Helpers.Singleton;
using CalveVel.Profile;

namespace Melteria.ITPanel.Logic
{
    public class ITAddCollectionItem : ITButton
    {
        private readonly CollectionsComponent _collections;

        private readonly CollectionItemType _item;
        
        private readonly int _count;

        public ITAddCollectionItem(CollectionItemType item, int count)
        {
            // The collections component comes from the profile that is current at construction,
            // and the held count in the label is read from it.
            _collections = PermanentSingleton<ProfileController>.Instance.Current.Collections;
            _item = item;
            _count = count;
        }

        public override bool IsAvaliable => true;

        public override void OnShow()
        {
            base.OnShow();
            // The held count is refreshed only when the item is shown, not after a click.
            UpdateLabel();
        }

        protected override void OnClick()
        {
                PermanentSingleton<RewardApplyController>.Instance.ApplyReward(
                    _item.ToRewardType(), _count,
                    new InfoApplyReward{place = "Debug panel", analyticMsg = "Debug message"});
        }

        private void UpdateLabel()
        {
            Label = string.Format("Add {0} {1} ({2})", _count, _item.ToString(), _collections.GetItemsCount(_item));
            _view.SetLabel(Label);
        }
    }
}
