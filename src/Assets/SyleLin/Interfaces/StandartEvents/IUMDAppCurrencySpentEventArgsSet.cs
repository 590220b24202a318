/*
 * Arguments for a currency-spent event: gender, age, the name and place of the purchase, the
 * amount spent, and the level number.
 */
namespace Assets.SyleLin.Interfaces.StandartEvents
{
    public interface IUMDAppCurrencySpentEventArgsSet : IUMDBaseEventArgs
    {
        [UMDOriginalName("gender")]
        string Gender { get; }
        [UMDOriginalName("age")]
        int Age { get; }
        [UMDOriginalName("name_of_purchase")]
        string NameOfPurchase { get; }
        [UMDOriginalName("place_of_purchase")]
        string PlaceOfPurchase { get; }
        /// <summary>
        /// CurrencySpent is an int, whereas IUMDAppPurchaseEventArgsSet.MoneySpent is a double.
        /// </summary>
        [UMDOriginalName("currency_spent")]
        int CurrencySpent { get; }
        [UMDOriginalName("level_number")]
        int LevelNumber { get; }
    }
}
