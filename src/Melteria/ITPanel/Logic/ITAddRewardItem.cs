/*
 * Debug button that applies a chosen reward type and count with a place given by the caller. Its
 * label shows the count, the reward's localized name and the controller's current amount of that
 * reward.
 */
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.Game;
using CalveVel.Application;
using CalveVel.Helpers.Singleton;
using CalveVel.Profile;

namespace Melteria.ITPanel.Logic
{
    public class ITAddRewardItem : ITButton
    {
        private readonly CollectionsComponent _collections;

        private readonly TypeReward _reward;
        
        private readonly int _count;

        private readonly string _place = string.Empty;

        public ITAddRewardItem(TypeReward reward, int count, string place)
        {
            _reward = reward;
            _count = count;
            _place = place;
        }

        public override bool IsAvaliable => true;

        public override void OnShow()
        {
            base.OnShow();
            UpdateLabel();
        }

        private void UpdateLabel()
        {
            // The label is rebuilt each time the item is shown, so the amount includes grants made
            // since the last show; a click alone does not refresh it.
            string localizedName = _reward.GetLocalizeName();
            Label = string.Format("Add {0} {1} ({2})", _count, localizedName,
                PermanentSingleton<RewardApplyController>.Instance.GetCurrentNumberReward(_reward));
            _view.SetLabel(Label);
        }

        protected override void OnClick()
        {
            PermanentSingleton<RewardApplyController>.Instance.ApplyReward(
                _reward, _count, new InfoApplyReward{place = _place});
        }
    }
}
