/*
 * Debug button that asks the bonus location's level progress, cast to BonusLevelController, to
 * print its levels. The as cast yields null when level progress is of another type.
 */
using BubbleBirds5.BonusLocation.Logic;
using BubbleBirds5.BonusLocation.Model;
using CalveVel.Helpers.Singleton;

namespace Melteria.ITPanel.Logic
{
    public class ITPrintLevelBonusLocation : ITButton
    {
        public ITPrintLevelBonusLocation(string label)
        {
            Label = label;
        }

        public override bool IsAvaliable => true;

        protected override void OnClick()
        {
            var bonusLevelController = PermanentSingleton<BonusLocationController>.Instance.LevelProgress as BonusLevelController;
            bonusLevelController.PrintLevels();
        }
    }
}
