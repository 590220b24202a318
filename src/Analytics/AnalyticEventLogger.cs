/*
 * Packages a currency balance change into a CurrencyBalance payload under the fixed event id
 * "currency_balance_event". It then sends that payload through the AnalyticsManager singleton on
 * the Infinario channel.
 */
using CalveVel.Analitycs;
using static CalveVel.Analitycs.EventConsts;
using CalveVel.Helpers.Singleton;

namespace Analytics
{
    public static class AnalyticEventLogger
    {
        public static void LogCurrencyBalanceEvent(
            CurrencyBalanceEvent.CurrencyType currencyType,
            CurrencyBalanceEvent.BalanceType balanceType,
            CurrencyBalanceEvent.SourceType sourceType,
            int numberOfCoins, int numberOfEnergy)
        {
            var eventData = CurrencyBalance.Create("currency_balance_event",
                currencyType,
                balanceType,
                sourceType,
                numberOfCoins,
                numberOfEnergy);
            // GetData runs here, so the amount is measured against the balance at send time, not
            // at the moment of the change.
            PermanentSingleton<AnalyticsManager>.Instance.SendEvent(eventData.EventId, eventData.GetData(), AnalyticsType.Infinario);
        }
    }
}
