/*
 * Player preference keys for the currency and its difference, plus an enum of LoggedIn and
 * LoggedOut events.
 */
namespace Assets.Scripts.UCP.Constants
{
    public static class Constant
    {
        public const string KeyPlayerPrefsUCPCurrency = "ucp_currency";
        public const string KeyPlayerPrefsUCPCurrencyDifference = "ucp_currency_difference";
    }

    public enum FacebookEventTypeEnum
    {
        LoggedIn,
        LoggedOut
    }
}
