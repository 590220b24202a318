/*
 * Names of server operations, for use inside this assembly only. The two authorization entries are
 * paths with several slash-separated parts, unlike the single-word entries above them.
 */
namespace Melteria.XsfClient.Consts
{
    internal static class Protocols
    {
        public const string PROFILE = "profile";
        public const string ASK = "ask";
        public const string ASK_AND_COMPARE = "ask_and_compare";
        public const string DO = "do";
        public const string TIME = "time";
        public const string SCORES = "scores";
        public const string AUTH_FACEBOOK = "register/mobile/facebook";
        public const string AUTH_ANONYMOUS = "authorize/mobile/anonymous";
    }
}
