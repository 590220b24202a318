/*
 * Holds a list of profile validators and runs them over a profile in the order they were added. A
 * validator already in the list by Equals is not added again, so each runs once per
 * StartValidation call.
 */
using System.Collections.Generic;
using BubbleBirds5.Model.Profile;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using CalveVel.Profile;
using CalveVel.Profile.Progress;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Controller;
using Assets.Scripts.CardsScreen.DataBase;


namespace BubbleBirds5.ProfileLogic
{
    public class ProfileValidationManager : IProfileValidationManager
    {
        private readonly List<IProfileValidator> _validators = new List<IProfileValidator>();
        
        public void AddValidator(IProfileValidator validator)
        {
            if (!_validators.Contains(validator))
            {
                _validators.Add(validator);
            }
        }

        public void StartValidation(Profile profile)
        {
            foreach (var validator in _validators)
            {
                validator.StartValidation(profile);
            }
        }
    }
}
