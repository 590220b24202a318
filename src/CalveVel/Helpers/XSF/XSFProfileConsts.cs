/*
 * Collects path suffixes, the Graph API base address, timeouts and two request names used for
 * profile-related server calls.
 */
namespace  CalveVel.Helpers.XSF
{
    public class XSFProfileConsts
    {
        /// <summary>
        /// A property rather than a copy, so it always returns the current XSFHttpConsts.XSF_URL,
        /// including any value assigned at run time.
        /// </summary>
        public static string XSF_PROFILE_ACTION_1_URL { get { return XSFHttpConsts.XSF_URL; } }

        /// <summary>
        /// Unlike the suffixes in XSFHttpConsts, these suffixes begin with a slash.
        /// </summary>
        internal const string XSFPROFILE_REGISTER_F_POSTFIX = "/register/mobile/facebook";
        internal const string XSFPROFILE_REGISTER_A_POSTFIX = "/authorize/mobile/anonymous";

        internal const string XSFPROFILE_READ_POSTFIX = "/read";
        internal const string XSFPROFILE_USER_POSTFIX = "/user";
        internal const string XSFPROFILE_DO_POSTFIX = "/do";

        internal const string XSFPROFILE_INVITE_POSTFIX = "/invite";
        internal const string XSFPROFILE_SCORES_POSTFIX = "/scores";

        internal const string XSFPROFILE_WRITE_POSTFIX = "/profile";
        internal const string XSFPROFILE_PAYABLE_POSTFIX = "/payable";

        internal const string XSFPROFILE_PROFILE_CHECK_POSTFIX = "/check_fb_token";
        internal const string XSFPROFILE_PROFILE_UPDATE_POSTFIX = "/fb_token_update";

        internal const string FB_GRAPH_API_URL = "https://graph.facebook.com/";

        internal const float WWW_WHILE_TIMEOUT = 0.001f;

        /// <summary>
        /// These two names have no leading slash, unlike the other suffixes in this class.
        /// </summary>
        internal const string XSFPROFILE_GIFT_RANDOM = "randombeg";
        internal const string XSFPROFILE_GATEWAY = "gatewayBeg";
		
        internal const float FB_LOADING_TIMEOUT = 10f;
    }
}
