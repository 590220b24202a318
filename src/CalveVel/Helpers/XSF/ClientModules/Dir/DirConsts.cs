/*
 * Shared string key constants "path" and "recursive".
 */
namespace CalveVel.Helpers.XSF.ClientModules.Dir
{
    internal static class DirConsts
    {
        public const string PATH_KEY = "path";
        public const string RECURSIVE_KEY = "recursive";
    }
}
