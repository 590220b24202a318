/*
 * Constant version strings for the Unity wrapper and for the Android, iOS and UWP SDKs.
 */
namespace Melteria.AdClient.Consts {
	public static class AdClientVersions {
		public const string UNITY_WRAPPER_VERSION = "2.14.0";
		public const string ANDROID_SDK_VERSION = "1.7.2.7";
		public const string IOS_SDK_VERSION = "3.3.6";
		public const string UWP_SDK_VERSION = "1.3.0";
	}
}
