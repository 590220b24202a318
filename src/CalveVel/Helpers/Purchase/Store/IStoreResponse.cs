/*
 * A read view of a store reply: items, status, error text, request type and an untyped field
 * lookup by name. The validation status is the only settable value.
 */
namespace CalveVel.Helpers.Purchase.Store
{
    public interface IStoreResponse
    {
        object GetField(string fieldName);

        StoreItem[] GetItems();

        StoreRequestStatus GetStatus();

        string GetErrorMessage();

        StoreRequestType GetRequestType();

        StoreValidationType GetValidationStatus();

        void SetValidationStatus(StoreValidationType status);
    }
}
