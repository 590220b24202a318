/*
 * Integer test-panel field, available only in the bonus-location scene, that shows and sets the
 * bonus location's current level by chain.
 */
using System.Runtime.Remoting;
using BubbleBirds5.View.Game;
using CalveVel.Application;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.BonusLocation.Logic;

namespace Melteria.ITPanel.Logic
{
    public class ITSetLevelBonusLocation : ITSetValue
    {
        public ITSetLevelBonusLocation(string label)
        {
            Label = label;
        }

        public override bool IsAvaliable
        {
            get { return PermanentSingleton<NavigationManager>.Instance.CurrentTypeScene == TypeScenes.bonusLocation; }
        }

        protected override string ResetValue
        {
            get { return PermanentSingleton<BonusLocationController>.Instance.Data.CurrentLevelByChain.ToString(); }
        }

        protected override UIInput.Validation InputMode { get { return UIInput.Validation.Integer; } }
        private int CountLevels { get { return PermanentSingleton<BonusLocationController>.Instance.LevelProgress.CountLevels; } }


        protected override void OnApplyNewValue(string value)
        {
            int lvl = 0;

            if (int.TryParse(value, out lvl))
            {
                SetStateCorrectValue(true);
                // Clamps to the range 0 to CountLevels, both ends included. With 20 levels, -3
                // becomes 0 and 25 becomes 20, while exactly 20 is kept.
                if (lvl < 0)
                {
                    lvl = 0;
                }
                if (lvl >= CountLevels)
                {
                    lvl = CountLevels;
                }
                // Writes the clamped value back to the field, so the text shown matches what was
                // stored.
                SetValue(lvl.ToString());
                PermanentSingleton<BonusLocationController>.Instance.Data.CurrentLevelByChain = lvl;
            }
            else
            {
                SetStateCorrectValue(false);
            }

            // Runs whether or not the input parsed.
            HideGroupView();
        }
    }
}
