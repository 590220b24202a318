/*
 * Key of the store entry in the in-app data.
 */
namespace Melteria.XsfClient.Modules.InApp
{
    internal static class Strings
    {
        public const string STORE_KEY = "store";
    }
}
