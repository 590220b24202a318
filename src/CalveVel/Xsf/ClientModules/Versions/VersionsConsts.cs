/*
 * Data key for versions messages; it has the same string as FileLinkConsts.DATA_KEY.
 */
namespace Calvevel.Xsf.ClientModules.Versions {
	internal static class VersionsConsts {
		public const string DATA_KEY = "data";
	}
}
