/*
 * Keys for purchase validation: event, message and transaction id; the message key uses the short
 * form "msg".
 */
namespace CalveVel.Helpers.XSF.ClientModules.Validation
{
    internal static class PurchValConsts
    {
        public const string EVENT_KEY = "event";
        public const string MESSAGE_KEY = "msg";
        public const string TRANSACTION_ID = "transaction_id";
    }
}
