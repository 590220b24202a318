/*
 * Arguments for a purchase event: gender, age, the name and place of the purchase, money spent,
 * transaction id, the verification result and the level number.
 */
namespace Assets.SyleLin.Interfaces.StandartEvents
{
    public interface IUMDAppPurchaseEventArgsSet : IUMDBaseEventArgs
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
        /// MoneySpent is a double, so it can hold fractional amounts such as 0.99.
        /// </summary>
        [UMDOriginalName("money_spent")]
        double MoneySpent { get; }
        [UMDOriginalName("transaction_id")]
        string TransactionID { get; }
        /// <summary>
        /// PurchaseVerificationPassed is a plain bool, reported under purchase_verification_passed.
        /// </summary>
        [UMDOriginalName("purchase_verification_passed")]
        bool PurchaseVerificationPassed { get; }
        [UMDOriginalName("level_number")]
        int LevelNumber { get; }
    }
}
