/*
 * Parameter keys for authorization: a token, two user ids and the platform.
 */
namespace Melteria.XsfClient.Modules.Authorization
{
    internal static class Strings
    {
        public const string TOKEN_KEY = "token";
        /// <summary>
        /// The key text differs from the constant names: one key is "infinario_user_id" and the
        /// other is "analytics_user_id".
        /// </summary>
        public const string INFINARIO_ID_KEY = "infinario_user_id";
        public const string ANALYTIC_ID_KEY = "analytics_user_id";
        public const string PLATFORM_KEY = "platform";
    }
}
