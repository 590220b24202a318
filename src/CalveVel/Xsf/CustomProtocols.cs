/*
 * Holds the protocol name strings for requests covering links, versions, archives, file downloads,
 * comparing, purchase validation, users, invites, profiles, scores, generic actions, Facebook
 * token checks and the Facebook graph API. These are const, so each value is compiled into the
 * code that uses it. Changing one therefore needs dependent assemblies to be rebuilt.
 */
namespace Calvevel.Xsf {
	public static class CustomProtocols {
		public const string LinkProtocol = "link";
		public const string VersionProtocol = "versions";
		public const string ArchiveProtocol = "archive";
		public const string DownloadProtocol = "download_file";
		public const string AskAndCompareProtocol = "ask_and_compare";
		public const string PurchValProtocol = "purchval";
		public const string UserProtocol = "user";
		public const string InviteProtocol = "invite";
		public const string ProfileProtocol = "profile";
		public const string ScoresProtocol = "scores";
		public const string DoProtocol = "do";
		public const string CheckFbTokenProtocol = "check_fb_token";
		public const string FbGraphApi = "fbgraphapi";
	}
}
