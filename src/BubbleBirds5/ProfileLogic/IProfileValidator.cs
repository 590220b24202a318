/*
 * Declares the same StartValidation(Profile) method as IProfileValidationManager.
 */
using BubbleBirds5.Model.Profile;

namespace BubbleBirds5.ProfileLogic
{
public interface IProfileValidator
    {
        void StartValidation(Profile profile);
    }
}
