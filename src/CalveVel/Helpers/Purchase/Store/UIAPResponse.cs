/*
 * Carries the outcome of one store request: status, request type, returned items, optional string
 * data and an error message. It also holds a validation status that starts as Undefined and can be
 * set later with SetValidationStatus. A null items array is replaced by an empty one, so GetItems
 * never returns null.
 */
using System.Collections.Generic;

namespace CalveVel.Helpers.Purchase.Store
{
    public class UIAPResponse : IStoreResponse
    {
        private StoreRequestStatus _status;
        private StoreRequestType _type;
        private StoreValidationType _validationStatus;
        private StoreItem[] _items;
        private string _errorMessage;
        private Dictionary<string, string> _responseData;

        public UIAPResponse(StoreRequestStatus status, StoreRequestType type, StoreItem[] items, Dictionary<string, string> data = null, string error = "")
        {
            if (items == null)
            {
                _items = new StoreItem[0];
            }
            else
            {
                _items = items;
            }

            _responseData = data;

            _status = status;
            _type = type;
            // Validation is tracked apart from request status, so even a successful request
            // reports Undefined until SetValidationStatus is called.
            _validationStatus = StoreValidationType.Undefined;
            _errorMessage = error;
        }

        public void SetValidationStatus(StoreValidationType status)
        {
            _validationStatus = status;
        }

        public StoreValidationType GetValidationStatus()
        {
            return _validationStatus;
        }

        /// <summary>
        /// A key missing from the dictionary throws KeyNotFoundException. A response built without
        /// data throws on any lookup, since the dictionary is then null.
        /// </summary>
        public object GetField(string fieldName)
        {
            return _responseData[fieldName];
        }

        public StoreItem[] GetItems()
        {
            return _items;
        }

        public StoreRequestType GetRequestType()
        {
            return _type;
        }

        public StoreRequestStatus GetStatus()
        {
            return _status;
        }

        public string GetErrorMessage()
        {
            return _errorMessage;
        }
    }
}
