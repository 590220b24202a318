/*
 * Debug button that adds a fixed amount of bonus location energy on click. Its label shows the
 * caption, the current energy and the amount. The label is refreshed on show, after each click and
 * whenever an energy update event arrives. The listener is added on show and removed on dispose.
 */
using BubbleBirds5.BonusLocation.Logic;
using BubbleBirds5.Controller;
using BubbleBirds5.GlobalEvents;
using CalveVel.Helpers.Singleton;

namespace Melteria.ITPanel.Logic
{
    public class ITChangeBonusEnergy : ITButton
    {
        private readonly int _number;
        private readonly string _label;

        public ITChangeBonusEnergy(string label, int number)
        {
            _label = label;
            _number = number;
        }

        public override bool IsAvaliable => true;

        public override void OnShow()
        {
            base.OnShow();
            // Paired with the removal in Dispose, so the handler stops once the item is disposed.
            GEvents.AddListener<GE_BonusLocation.UpdateEnergy>(OnChangeEnergy);
            UpdateLabel();
        }

        public override void Dispose()
        {
            GEvents.RemoveListener<GE_BonusLocation.UpdateEnergy>(OnChangeEnergy);
            base.Dispose();
        }

        protected override void OnClick()
        {
            PermanentSingleton<BonusLocationController>.Instance.Energy.AddEnergy(_number);
            UpdateLabel();
        }

        private void OnChangeEnergy(GE_BonusLocation.UpdateEnergy e)
        {
            UpdateLabel();
        }

        private void UpdateLabel()
        {
            Label = string.Format("{0} ({1}) {2}", _label, PermanentSingleton<BonusLocationController>.Instance.Energy.CurrentValue, _number);
            _view.SetLabel(Label);
        }
    }
}
