/*
 * Groups the XSF server base addresses, request path suffixes and timeout values in one static
 * class.
 */
namespace CalveVel.Helpers.XSF
{
    public static class XSFHttpConsts
    {
        /// <summary>
        /// A public static field rather than a const, so it can be reassigned at run time;
        /// XsfInteractionDependency.ServerUrl reads it on each access and sees the new value.
        /// </summary>
        public static string XSF_URL = "https://api.game-server.example";

        public static string XSF_STATIC_URL = "https://static.game-server.example/builds";

        internal const string XSF_UPLOAD_POSTFIX = "upload";

        internal const string XSF_GETDIR_POSTFIX = "dir";

        internal const string XSF_GETLINK_POSTFIX = "link";

        internal const string XSF_NEWS_POSTFIX = "ask";

        internal const string XSF_GETVERSION_POSTFIX = "versions";

        internal const string XSF_DELETE_POSTFIX = "delete";

        internal const string XSF_TIMER_POSTFIX = "time";

        internal const string XSF_BACKUP_POSTFIX = "backup";

        internal const string XSF_ARCHIVE_POSTFIX = "archive";

        internal const string XSF_VALIDATION_POSTFIX = "purchval";

        /// <summary>
        /// WWW_TIMEOUT_INTERVAL is defined from this, so changing it changes both.
        /// </summary>
        internal const float TIMEOUT = 20.0f;
        /// <summary>
        /// How long HttpRequestManager lets one request run before it disposes it as timed out.
        /// </summary>
        internal const float WWW_TIMEOUT_INTERVAL = TIMEOUT;
        /// <summary>
        /// Unlike TIMEOUT, this is a mutable static field, not a const.
        /// </summary>
        public static float TIMEOUT_SHORT = 2.0f;

        internal const string XSF_ASK_AND_COMPARE_POSTFIX = "ask_and_compare";
        internal const string XSF_PROJECT_FOLDER = "/bbirdsv/";
    }
}
