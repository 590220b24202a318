/*
 * Parameter keys that pair a remote file URL with a local file path.
 */
namespace Calvevel.Xsf.ClientModules.FileData {
	internal static class FileDataConsts {
		public const string PARAMS_URL_KEY = "remote_file_url";
		public const string PARAMS_PATH_KEY = "local_file_path";
	}
}
