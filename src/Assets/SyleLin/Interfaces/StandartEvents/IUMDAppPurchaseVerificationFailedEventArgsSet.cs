/*
 * Arguments for a failed purchase verification: gender, age, SKU, transaction id, an rc code and
 * the level number.
 */
namespace Assets.SyleLin.Interfaces.StandartEvents
{
    public interface IUMDAppPurchaseVerificationFailedEventArgsSet : IUMDBaseEventArgs
    {
        [UMDOriginalName("gender")]
        string Gender { get; }
        [UMDOriginalName("age")]
        int Age { get; }
        /// <summary>
        /// Sku maps to the upper-case key SKU, the only key among these argument sets not in lower
        /// snake_case.
        /// </summary>
        [UMDOriginalName("SKU")]
        string Sku { get; }
        [UMDOriginalName("transaction_id")]
        string TransactionID { get; }
        /// <summary>
        /// Rc is an int here but a string in the cross-promo jump-time and setup sets.
        /// </summary>
        [UMDOriginalName("rc")]
        int Rc { get; }
        [UMDOriginalName("level_number")]
        int LevelNumber { get; }
    }
}
