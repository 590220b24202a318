/*
 * On update, sets each location in the location database to opened and completed according to
 * whether the player has passed it. It then validates the current profile with a
 * transition-location validator and runs the base update step.
 */
using Assets.Scripts.CardsScreen.Controller;
using Assets.Scripts.CardsScreen.DataBase;
using BubbleBirds5.Controller;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.ProfileLogic;

namespace BubbleBirds5.UpdateVersion.Logic
{
    public class UpdateVersion_1_8_5 : UpdateVersionManager
    {

        protected override void OnUpdateVersion()
        {
            BubbleBirds5.View.Map.LocationTransitionManager locationTransitionManager = new View.Map.LocationTransitionManager();
            foreach (var locationData in LocationDataBase.Instance.LocationsDatas)
            {
                // The same passed state goes to both setters, so the open and complete flags get
                // equal values for each location.
                var state = LocationManager.CheckLocationPassed(locationData.LocationID);
                locationTransitionManager.SetStateOpenLocation(locationData.LocationID, state);
                locationTransitionManager.SetStateCompleteLocation(locationData.LocationID, state);
            }

            var profileValidationManager = new ProfileValidationManager();
            profileValidationManager.AddValidator(new TransitionLocationValidator());
            profileValidationManager.StartValidation(PermanentSingleton<ProfileController>.Instance.Current);

            base.OnUpdateVersion();
        }
    }
}
