/*
 * Debug button that raises the bonus location's collected-item count by a set amount on each
 * click. Its label shows the caption and that amount and is set on show.
 */
using BubbleBirds5.BonusLocation.Logic;
using CalveVel.Helpers.Singleton;

namespace Melteria.ITPanel.Logic
{
    public class ITChangeBonusResource : ITButton
    {
        private readonly string _label;
        
        private int _count = 1;

        public ITChangeBonusResource(string label, int count)
        {
            _label = label;
            _count = count;
        }

        public override bool IsAvaliable => true;
        
        public override void OnShow()
        {
            base.OnShow();
            UpdateLabel();
        }

        protected override void OnClick()
        {
            // A negative count lowers the number.
            PermanentSingleton<BonusLocationController>.Instance.Data.NumberCollectItems += _count;
        }

        private void UpdateLabel()
        {
            Label = string.Format("{0}: {1}", _label, _count);
            _view.SetLabel(Label);
        }
    }
}
