/*
 * Debug button that navigates to the bonus location scene, whose name it gets from the scene type.
 * Its caption is stored at construction and pushed to the view each time the item is shown.
 */
using BubbleBirds5.BonusLocation.Logic;
using CalveVel.Application;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;

namespace Melteria.ITPanel.Logic
{
    public class ITStartBonusLocation : ITButton
    {
        private readonly string _label;

        public ITStartBonusLocation(string label)
        {
            _label = label;
        }

        public override bool IsAvaliable => true;

        public override void OnShow()
        {
            base.OnShow();
            UpdateLabel();
        }

        protected override void OnClick()
        {
            PermanentSingleton<NavigationManager>.Instance.Next(
                ApplicationInfo.GetSceneName(TypeScenes.bonusLocation));
        }

        private void UpdateLabel()
        {
            Label = _label;
            _view.SetLabel(Label);
        }
    }
}
