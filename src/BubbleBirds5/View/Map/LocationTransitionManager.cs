/*
 * Tracks whether each map location has been opened or completed by storing named flags in the
 * current profile's tutorial component, one key per location and state. The query methods combine
 * these flags with the location database. They decide whether finishing a level is the first
 * completion of its location and whether the next location still has to be revealed.
 */
using UnityEngine;
using CalveVel.Helpers.Singleton;
using CalveVel.Profile;
using BubbleBirds5.Controller;
using Assets.Scripts.CardsScreen.DataBase;

namespace BubbleBirds5.View.Map
{
    public class LocationTransitionManager : ILocationTransitionManager
    {
        private const string TEMPLATE_OPEN_LOCATION = "Open_location_{0}";
        private const string TEMPLATE_COMPLETE_LOCATION = "Complete_location_{0}";
        
        /// <summary>
        /// True only when the level is the last of its location and that location's complete flag
        /// is absent, so it stays true until SetStateCompleteLocation sets the flag.
        /// </summary>
        public bool IsCompleteLocationFirst(int levelId)
        {
            bool isEndLocation = LocationDBInfoProvider.IsEndOfLocation(levelId);
            int locationId = GetLocationId(levelId);
            bool result = IsCompleteLocationEarly(locationId);
            return isEndLocation && !result;
        }
        
        /// <summary>
        /// The final level of the game always returns false. Otherwise, finishing the last level of
        /// a location returns true when the location containing the following level has no open
        /// flag yet.
        /// </summary>
        public bool IsNeedShowNextLocation(int levelId)
        {
            bool isEndGame = LocationDBInfoProvider.IsEndOfTheGame(levelId);
            if (isEndGame)
            {
                return false;
            }

            bool result = false;
            bool isEndLocation = LocationDBInfoProvider.IsEndOfLocation(levelId);
            if (isEndLocation)
            {
                int nextLocationId = GetLocationId(levelId + 1);
                result = !IsOpenLocationEarly(nextLocationId);
            }

            return result;
        }

        public bool IsOpenLocationEarly(int locationId)
        {
            // The key is the template with the location id substituted. The key's presence means
            // true; no value is stored.
            string keyTutorial = string.Format(TEMPLATE_OPEN_LOCATION, locationId);
            return GetValueTutorial(keyTutorial);
        }

        public bool IsCompleteLocationEarly(int locationId)
        {
            string keyTutorial = string.Format(TEMPLATE_COMPLETE_LOCATION, locationId);
            return GetValueTutorial(keyTutorial);
        }

        public void SetStateOpenLocation(int locationId, bool val)
        {
            string keyTutorial = string.Format(TEMPLATE_OPEN_LOCATION, locationId);
            SetFlagTutorial(keyTutorial, val);
        }

        public void SetStateCompleteLocation(int locationId, bool val)
        {
            string keyTutorial = string.Format(TEMPLATE_COMPLETE_LOCATION, locationId);
            SetFlagTutorial(keyTutorial, val);
        }

        private int GetLocationId(int levelId)
        {
            return LocationDataBase.Instance.GetLocationStaticDataByLevel(levelId).LocationID;
        }

        /// <summary>
        /// Reads the current profile on each call, so the result follows whichever profile is
        /// current.
        /// </summary>
        private bool GetValueTutorial(string keyTutorial)
        {
            TutorialComponent tutorialComponent = PermanentSingleton<BubbleBirds5.Controller.ProfileController>.Instance.Current.Tutorial;
            return tutorialComponent.Contains(keyTutorial);
        }
        
        /// <summary>
        /// Setting true adds the key only when it is absent, and setting false removes it only when
        /// it is present, so repeated calls leave at most one key.
        /// </summary>
        private void SetFlagTutorial(string keyTutorial, bool val)
        {
            TutorialComponent tutorialComponent = PermanentSingleton<BubbleBirds5.Controller.ProfileController>.Instance.Current.Tutorial;
            if(val)
            {
                if(!tutorialComponent.Contains(keyTutorial))
                {
                    tutorialComponent.AddStrip(keyTutorial);
                }
            }
            else if(tutorialComponent.Contains(keyTutorial))
            {
                tutorialComponent.RemoveTutorial(keyTutorial);
            }
        }
    }
}
