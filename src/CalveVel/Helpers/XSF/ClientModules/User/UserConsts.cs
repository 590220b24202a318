/*
 * Holds one key constant for the user client module.
 */
namespace CalveVel.Helpers.XSF.ClientModules.User
{
    internal static class UserConsts
    {
        public const string DATA_KEY = "data";
    }
}
