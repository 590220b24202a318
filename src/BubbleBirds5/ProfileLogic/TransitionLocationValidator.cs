/*
 * Brings the per-location open and complete flags in line with the profile's last completed level.
 * For each static location, an absent open flag is set when the location's start level index is at
 * or below that level number. An absent complete flag is set when its end index is at or below it.
 * Flags are only added here, never cleared.
 */
using CalveVel.Profile;
using CalveVel.Profile.Progress;
using BubbleBirds5.Controller;
using BubbleBirds5.Model.Profile;
using BubbleBirds5.View.Map;
using Assets.Scripts.CardsScreen.DataBase;


namespace BubbleBirds5.ProfileLogic
{
    public class TransitionLocationValidator : IProfileValidator
    {
        public void StartValidation(Profile profile)
        {
            var manager = new LocationTransitionManager();
            // Needs a non-null progress entry, whose LevelNumber is compared directly with each
            // location's level index bounds. Example: a last completed level of 40 and a location
            // spanning 31 to 45 mark it open but not complete.
            ILevelProgress lastComplteLevelProgress = profile.GetProgress().GetLastCompletedLevelProgress();

            var staticLocations = LocationDataBase.Instance.LocationsDatas;
            
            foreach (var staticLocation in staticLocations)
            {
                bool stateOpenLocation = manager.IsOpenLocationEarly(staticLocation.LocationID);
                bool stateCompleteLocation = manager.IsCompleteLocationEarly(staticLocation.LocationID);
                
                if (!stateOpenLocation && staticLocation.LevelIndexStart <= lastComplteLevelProgress.LevelNumber) 
                {
                    manager.SetStateOpenLocation(staticLocation.LocationID, true);
                }

                if (!stateCompleteLocation && staticLocation.LevelIndexEnd <= lastComplteLevelProgress.LevelNumber) 
                {
                    manager.SetStateCompleteLocation(staticLocation.LocationID, true);
                }
            }
        }
    }
}
