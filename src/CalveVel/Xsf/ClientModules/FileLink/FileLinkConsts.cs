/*
 * Keys for the path, data and link fields in file-link messages.
 */
namespace Calvevel.Xsf.ClientModules.FileLink {
	internal static class FileLinkConsts {
		public const string FILEPATH_KEY = "path";
		public const string DATA_KEY = "data";
		public const string LINK_KEY = "link";
	}
}
