/*
 * Settings shared by the level updater: the download base address, the change-log JSON keys, the
 * PlayerPrefs keys that hold its state, and limits.
 */
using UnityEngine;

namespace CalveVel.LeveUpdater
{
	public sealed class LuConsts
	{
		public static string XSF_URL = "https://levels.cdn.example/";
		public const string JSON_ARRAY_KEY = "changeLog";
		public const string JSON_VERSION_KEY = "version";
		public const string JSON_LEVELS_KEY = "levels";

		public const string CURRENT_VERSION_KEY = "luListVersion";
		public const string BUNDLE_VERSION_KEY = "luBundleVersion";
		public const string LEVELS_LIST_KEY = "luLevelsList";
		public const string TIMER_KEY = "luCheckTime";

		/// <summary>
		/// LuDownloader keeps at most this many web requests in flight; further levels wait until
		/// one finishes.
		/// </summary>
		public const int MAX_NUMBER_OF_REQS = 5;
		public const string CHANGELIST_FILENAME = "LevelsChangeLog.json";

		public const int LU_REQUEST_TIMEOUT = 5;
		public const int LU_UPDATE_REQUEST_TIMEOUT = 0;
	}
}
