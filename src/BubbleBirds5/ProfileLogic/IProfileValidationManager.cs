/*
 * Single-method contract that starts validation of a given Profile.
 */
using BubbleBirds5.Model.Profile;

namespace BubbleBirds5.ProfileLogic
{
public interface IProfileValidationManager
    {
        void StartValidation(Profile profile);
    }
}
