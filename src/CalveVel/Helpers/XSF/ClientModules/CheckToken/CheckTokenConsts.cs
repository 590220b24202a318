/*
 * Keys for token-check data; MESSAGE_KEY here is "message", while PurchValConsts uses "msg".
 */
namespace CalveVel.Helpers.XSF.ClientModules.CheckToken
{
    internal static class CheckTokenConsts
    {
        public const string MESSAGE_KEY = "message";
        public const string RC_KEY = "rc";
    }
}
