/*
 * Shared string constants: the names of fields in server answers, the cookie header names and a
 * fixed platform name.
 */
namespace Melteria.XsfClient.Consts
{
    public static class CommonStrings
    {
        public const string XSF_ANSWER_KEY = "answer";
        public const string XSF_OP_LIST_KEY = "op_list";
        public const string XSF_RESPONSE_CODE = "rc";
        public const string XSF_EVENT_KEY = "event";

        /// <summary>
        /// The two header names differ in case: the incoming Set-Cookie name is all upper case,
        /// while the outgoing Cookie name is mixed case.
        /// </summary>
        public const string SET_COOKIE_KEY = "SET-COOKIE";
        public const string COOKIE_KEY = "Cookie";

        public const string ANONYMOUS_KEY = "_anonymous";

        public const string CURRENT_PLATFORM = "googleplay";
    }
}
