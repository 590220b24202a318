/*
 * Adds a flowers label to the extra-birds view that shows the current round's resource count as
 * "x" plus the number, in bonus mode only.
 */
using BubbleBirds5.BonusLocation.Logic;
using BubbleBirds5.Settings;
using CalveVel.Helpers.Singleton;
using UnityEngine;

namespace BubbleBirds5.View.Game
{
    public class ExtraBirdsViewBonus : ExtraBirdsView
    {
        [SerializeField] private UILabel _flowersLabel;

        private IBonusResourceInfo _resources;

        protected override void InitSpecificSettings()
        {
            base.InitSpecificSettings();
            
            // _resources stays null in other modes, which makes UpdateStates skip the label.
            if (BubbleBirds5.Settings.GameplaySettings.Game.GameMode == GameMode.bonuse)
                _resources = PermanentSingleton<BubbleBirds5.BonusLocation.Logic.BonusLocationController>.Instance.Progress.Resources;
        }

        protected override void UpdateStates()
        {
            base.UpdateStates();

            if (_resources != null)
            {
                _flowersLabel.text = $"x{_resources.ResourcesByCurrentRound}";
            }
        }
    }
}
