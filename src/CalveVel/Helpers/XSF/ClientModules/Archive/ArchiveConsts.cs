/*
 * Request keys for archive calls; SAVE_VALUE is the string "1", not a number.
 */
namespace CalveVel.Helpers.XSF.ClientModules.Archive
{
    internal static class ArchiveConsts
    {
        public const string FILES_KEY = "files";
        public const string SAVE_KEY = "save";
        public const string SAVE_VALUE = "1";
        public const string DOWNLOAD_PATH_KEY = "download_path";
    }
}
