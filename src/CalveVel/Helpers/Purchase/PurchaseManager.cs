/*
 * Runs store requests one at a time through a single queue on top of Unity IAP: initialisation,
 * product lookups, purchases and restores. Public calls build a StoreRequestQueueItem and pass it
 * to AddQueueItem. ProcessRequestsQueue moves the head item into _currentItem and sends it to the
 * matching Inner method. _isbusy stays set until one of the two InvokeCallback overloads reports
 * the result, clears the current item and starts the next. Initialisation and purchases finish
 * later through the IStoreListener callbacks, and purchases may go through the Google Play
 * validator, which reports back into ValidationComplete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalveVel.Helpers.Network;
using CalveVel.Helpers.Purchase.Store;
using CalveVel.Helpers.Singleton;
using UnityEngine;
using UnityEngine.Purchasing;


namespace CalveVel.Helpers.Purchase
{
    public sealed class PurchaseManager : PermanentSingleton<PurchaseManager>, IStoreListener
    {
        /// <summary>
        /// Catalogue keyed by product id. Initialisation fills it with bare Consumable entries, and
        /// the lookup methods refresh them with store metadata; GetAllItems also takes its id list
        /// from here.
        /// </summary>
        private Dictionary<string, StoreItem> _storeItems;
        /// <summary>
        /// Set only in OnInitialized. A non-null value marks successful initialisation, both for
        /// skipping a repeat InitPurchaseManager and inside CheckPurchasePossible.
        /// </summary>
        private IStoreController _storeController;
        private IExtensionProvider _storeExtensions;
        /// <summary>
        /// Created once in Init; while present, purchases stay pending until it reports back
        /// through ValidationComplete.
        /// </summary>
        private IPurchaseValidator _purchaseValidator;

        /// <summary>
        /// Becomes true only after GetAllItemsInner has refreshed every catalogue entry; from then
        /// on GetItemById and GetAllItems answer from the cache without queueing.
        /// </summary>
        private bool _itemsReceived;

        /// <summary>
        /// Waiting requests in arrival order, created on the first add.
        /// </summary>
        private List<StoreRequestQueueItem> _storeRequestsQueue;
        /// <summary>
        /// The request now being served; its callbacks and ClientRequestObject are used when the
        /// result arrives, and it is null between requests.
        /// </summary>
        private StoreRequestQueueItem _currentItem;
        /// <summary>
        /// True from the moment an item leaves the queue until a callback finishes it, so only one
        /// store operation runs at a time.
        /// </summary>
        private bool _isbusy;

        private bool _enableLog;

        #region Initialisation

        /// <summary>
        /// Runs the singleton's own setup first, then creates the validator once and registers
        /// ValidationComplete as the method it calls when a receipt check ends.
        /// </summary>
        public override void Init()
        {
            base.Init();

            if (_purchaseValidator == null)
            {
                _purchaseValidator = new PurchaseValidatorGP();
                if (_purchaseValidator != null)
                {
                    _purchaseValidator.Init(ValidationComplete);
                }
            }
        }

        /// <summary>
        /// If a controller already exists, success is reported at once and nothing is queued.
        /// Otherwise the Init request waits its turn, and initCallback fires from OnInitialized or
        /// OnInitializeFailed. There is no CheckPurchasePossible gate here, because that check
        /// needs the controller this request creates.
        /// </summary>
        public void InitPurchaseManager(string[] itemIDs, Action<bool> initCallback)
        {
            if (_enableLog)
                Debug.LogFormat(" >>> InitPurchaseManager {0} SKUs", itemIDs.Length);

            if (_storeController != null)
            {
                if (_enableLog)
                    Debug.LogFormat(" >>> Inited already");

                if (initCallback != null)
                {
                    initCallback.Invoke(true);
                }

                return;
            }

            var currentItem = new StoreRequestQueueItem();
            currentItem.ItemIds = itemIDs;
            currentItem.InitCallback = initCallback;
            currentItem.RequestType = StoreRequestType.Init;

            AddQueueItem(currentItem);
        }

        #endregion

        #region Processing Calls

        public void GetItemById(string itemId, Action<IStoreResponse, object> actionCallback, object clientRequestObject)
        {
            if (_enableLog)
                Debug.LogFormat(" >>> GetItemById {0}", itemId);

            // Once the full catalogue is cached the answer comes straight from _storeItems. An id
            // not in the dictionary makes the indexer throw KeyNotFoundException instead of
            // returning an Error response.
            if (_itemsReceived)
            {
                if (_enableLog)
                    Debug.LogFormat(" >>> Items received already");

                if (actionCallback != null)
                {
                    actionCallback.Invoke(
                        new UIAPResponse(StoreRequestStatus.Success, StoreRequestType.GetItems,
                            new[] {_storeItems[itemId]}), clientRequestObject);
                }

                return;
            }

            // Without network or an initialised controller the caller gets an Error response at
            // once and nothing is queued.
            if (CheckPurchasePossible())
            {
                var currentItem = new StoreRequestQueueItem();
                currentItem.ItemIds = new[] {itemId};
                currentItem.RequestCallback = actionCallback;
                currentItem.ClientRequestObject = clientRequestObject;
                currentItem.RequestType = StoreRequestType.GetItem;

                AddQueueItem(currentItem);
            }
            else
            {
                if (actionCallback != null)
                {
                    actionCallback.Invoke(
                        new UIAPResponse(StoreRequestStatus.Error, StoreRequestType.GetItems, null), clientRequestObject);
                }
            }
        }

        public void GetAllItems(Action<IStoreResponse, object> actionCallback, object clientRequestObject)
        {
            if (_enableLog)
                Debug.LogFormat(" >>> GetAllItems");

            if (_itemsReceived)
            {
                if (_enableLog)
                    Debug.LogFormat(" >>> Items received already");

                if (actionCallback != null)
                {
                    actionCallback.Invoke(
                        new UIAPResponse(StoreRequestStatus.Success, StoreRequestType.GetItems,
                            _storeItems.Values.ToArray()), clientRequestObject);
                }

                return;
            }

            if (CheckPurchasePossible())
            {
                var currentItem = new StoreRequestQueueItem();
                // The ids come from the catalogue built at initialisation; GetAllItemsInner walks
                // _storeItems itself and does not read this array.
                currentItem.ItemIds = _storeItems.Keys.ToArray();
                currentItem.RequestCallback = actionCallback;
                currentItem.ClientRequestObject = clientRequestObject;
                currentItem.RequestType = StoreRequestType.GetItems;

                AddQueueItem(currentItem);
            }
            else
            {
                if (actionCallback != null)
                {
                    actionCallback.Invoke(
                        new UIAPResponse(StoreRequestStatus.Error, StoreRequestType.GetItems, null), clientRequestObject);
                }
            }
        }

        public void BuyItemById(string itemId, Action<IStoreResponse, object> actionCallback, object clientRequestObject)
        {
            if (_enableLog)
                Debug.LogFormat(" >>> BuyItemById {0}", itemId);

            // Purchases never use the cache: each one is queued and completes later through
            // ProcessPurchase or OnPurchaseFailed.
            if (CheckPurchasePossible())
            {
                var currentItem = new StoreRequestQueueItem();
                currentItem.ItemIds = new[] {itemId};
                currentItem.RequestCallback = actionCallback;
                currentItem.ClientRequestObject = clientRequestObject;
                currentItem.RequestType = StoreRequestType.BuyItem;

                AddQueueItem(currentItem);
            }
            else
            {
                if (actionCallback != null)
                {
                    actionCallback.Invoke(
                        new UIAPResponse(StoreRequestStatus.Error, StoreRequestType.BuyItem, null, null, ""), clientRequestObject);
                }
            }
        }

        public void RestorePurchasedItems(Action<IStoreResponse, object> actionCallback, object clientRequestObject)
        {
            if (_enableLog)
                Debug.LogFormat(" >>> RestorePurchasedItems");

            if (CheckPurchasePossible())
            {
                // ItemIds stays null for a restore; RestorePurchasedItemsInner does not read it.
                var currentItem = new StoreRequestQueueItem();
                currentItem.RequestCallback = actionCallback;
                currentItem.ClientRequestObject = clientRequestObject;
                currentItem.RequestType = StoreRequestType.RestoreItems;

                AddQueueItem(currentItem);
            }
            else
            {
                if (actionCallback != null)
                {
                    actionCallback.Invoke(
                        new UIAPResponse(StoreRequestStatus.Error, StoreRequestType.RestoreItems, null), clientRequestObject);
                }
            }
        }

        #endregion

        #region IStoreListener members & Callbacks

        /// <summary>
        /// Storing the controller lets CheckPurchasePossible pass from now on. InvokeCallback(true)
        /// then answers the queued Init request and releases the queue.
        /// </summary>
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            if (_enableLog)
                Debug.LogFormat(" >>> OnInitialized");

            _storeController = controller;
            _storeExtensions = extensions;
            InvokeCallback(true);
        }

        /// <summary>
        /// The controller stays null, so a later InitPurchaseManager call queues a fresh
        /// initialisation attempt.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            if (_enableLog)
                Debug.LogFormat(" >>> OnInitializeFailed");
            
            InvokeCallback(false);
        }

        /// <summary>
        /// Handles a purchase only while the current request is a BuyItem. With a validator, the
        /// product is sent for checking and Pending keeps the transaction open until
        /// ValidationComplete confirms it. Without one, ValidationComplete runs at once with
        /// Undefined status. Any other purchase event is only logged and returned as Complete, and
        /// no client callback fires.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs eventArgs)
        {
            if (_currentItem!=null && _currentItem.RequestType == StoreRequestType.BuyItem)
            {
                if (_enableLog)
                    Debug.LogFormat(" >>> ProcessPurchase - data.transactionID = {0}, data.receipt = {1}",
                        eventArgs.purchasedProduct.transactionID, eventArgs.purchasedProduct.receipt);

                if (_purchaseValidator != null)
                {
                    _purchaseValidator.Validate(eventArgs.purchasedProduct);
                    return PurchaseProcessingResult.Pending;
                }
                else
                {
                    if (_enableLog)
                        Debug.LogFormat(" >>> ProcessPurchase: no validator found!");

                    ValidationComplete(eventArgs.purchasedProduct, StoreValidationType.Undefined);
                }
            }
            else
            {
                if (_enableLog)
                    Debug.LogFormat(" >>> ProcessPurchase UNEXPECTED ProcessPurchase, {0}", eventArgs.purchasedProduct.definition.id);
            }

            // Complete ends the transaction in Unity IAP; on the no-validator path
            // ValidationComplete has already confirmed it and answered the caller.
            return PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// Called by the validator or directly from ProcessPurchase. It first confirms the pending
        /// transaction, then builds a one-item Success response from the product's store metadata
        /// plus the transaction id and receipt, and attaches the validation status. A NotValidated
        /// check still arrives with Success status, so callers must read the validation status to
        /// tell the cases apart.
        /// </summary>
        private void ValidationComplete(Product purchasedProduct, StoreValidationType validationStatus)
        {
            if (_enableLog)
                Debug.LogFormat(" >>> ValidationComplete - {0}", validationStatus);

            _storeController.ConfirmPendingPurchase(purchasedProduct);

            Dictionary<string, string> tempResponse = new Dictionary<string, string>();
            StoreItem[] itemsResult = {new StoreItem(
                               purchasedProduct.definition.id,
                               purchasedProduct.metadata.localizedTitle,
                               purchasedProduct.metadata.localizedDescription,
                               purchasedProduct.metadata.isoCurrencyCode,
                               purchasedProduct.metadata.localizedPriceString,
                               purchasedProduct.metadata.localizedPrice, (StoreItemType)purchasedProduct.definition.type,
                               purchasedProduct.availableToPurchase)};

            tempResponse.Add("transactionID", purchasedProduct.transactionID);
            tempResponse.Add("receipt", purchasedProduct.receipt);

            var tempUiapResponse = new UIAPResponse(StoreRequestStatus.Success, StoreRequestType.BuyItem, itemsResult, tempResponse);
            tempUiapResponse.SetValidationStatus(validationStatus);

            InvokeCallback(tempUiapResponse, _currentItem.ClientRequestObject);
        }

        /// <summary>
        /// Reports the store's failure reason as the error text of the current request.
        /// </summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failReason)
        {
            if (_enableLog)
                Debug.LogFormat(" >>> OnPurchaseFailed {0} ({1}) - {2}", product.definition.id, product.transactionID, failReason);

            InvokeCallback(new UIAPResponse(StoreRequestStatus.Error, StoreRequestType.BuyItem, null, null, failReason.ToString()),
                _currentItem.ClientRequestObject);
        }

        #endregion

        #region Private funcs

        /// <summary>
        /// Both conditions must hold: the network manager reports connectivity, and initialisation
        /// has produced a controller.
        /// </summary>
        private bool CheckPurchasePossible()
        {
            bool result = PermanentSingleton<XSFNetworkManager>.Instance.IsNetworkAvailable;
            result &= (_storeController != null);

            return result;
        }

        /// <summary>
        /// Rebuilds the catalogue from the current Init request's ids, registering each one as
        /// Consumable both locally and with the builder; a duplicate id makes Dictionary.Add throw.
        /// The request stays current until Unity IAP calls OnInitialized or OnInitializeFailed.
        /// </summary>
        private void InitPurchaseManagerInner()
        {
            if (_enableLog)
                Debug.LogFormat(" >>> InitPurchaseManagerInner");

            if (_storeItems == null)
            {
                _storeItems = new Dictionary<string, StoreItem>();
            }
            else
            {
                _storeItems.Clear();
            }

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            foreach (var itemId in _currentItem.ItemIds)
            {
                _storeItems.Add(itemId, new StoreItem(itemId, StoreItemType.Consumable));
                builder.AddProduct(itemId, ProductType.Consumable);
            }

            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// Looks up the first requested id in the controller's product list, copies its localized
        /// metadata into the catalogue entry and returns that entry. The id must already be in
        /// _storeItems, since every branch reads it through the indexer.
        /// </summary>
        private void GetItemByIdInner()
        {
            if (_enableLog)
                Debug.LogFormat(" >>> GetItemByIdInner");

            // Lookups are served only through the controller; without one the caller gets an Error
            // carrying the cached entry.
            if (_storeController == null)
            {
                InvokeCallback(new UIAPResponse(StoreRequestStatus.Error, StoreRequestType.GetItems,
                    new[] {_storeItems[_currentItem.ItemIds[0]]}, null, "Not available"), _currentItem.ClientRequestObject);
                return;
            }

            Product product = _storeController.products.WithID(_currentItem.ItemIds[0]);

            if (product != null)
            {
                _storeItems[_currentItem.ItemIds[0]].UpdateDefinition(product.metadata.localizedTitle,
                    product.metadata.localizedDescription, product.metadata.isoCurrencyCode,
                    product.metadata.localizedPriceString, product.availableToPurchase, product.metadata.localizedPrice);
            }
            else
            {
                InvokeCallback(
                    new UIAPResponse(StoreRequestStatus.Error, StoreRequestType.GetItems,
                        new[] {_storeItems[_currentItem.ItemIds[0]]}, null,
                        string.Format("Error, can't find item with id {0}, need make fetch",
                            _currentItem.ItemIds[0])), _currentItem.ClientRequestObject);
                return;
            }

            InvokeCallback(new UIAPResponse(StoreRequestStatus.Success, StoreRequestType.GetItems,
                new[] {_storeItems[_currentItem.ItemIds[0]]}), _currentItem.ClientRequestObject);
        }

        private void GetAllItemsInner()
        {
            if (_enableLog)
                Debug.Log(" >>> GetAllItems");

            if (_storeController == null)
            {
                InvokeCallback(new UIAPResponse(StoreRequestStatus.Error, StoreRequestType.GetItems, _storeItems.Values.ToArray(), null, "Not available"), _currentItem.ClientRequestObject);
                return;
            }

            // Refreshes the catalogue entries one by one. The first id the store does not know
            // stops the loop with an Error for that single item: entries updated before it keep
            // their new data, and _itemsReceived stays false.
            foreach (var item in _storeItems)
            {
                Product product = _storeController.products.WithID(item.Key);

                if (product != null)
                {
                    _storeItems[item.Key].UpdateDefinition(product.metadata.localizedTitle,
                        product.metadata.localizedDescription, product.metadata.isoCurrencyCode,
                        product.metadata.localizedPriceString, product.availableToPurchase, product.metadata.localizedPrice);
                }
                else
                {
                    InvokeCallback(
                        new UIAPResponse(StoreRequestStatus.Error, StoreRequestType.GetItems,
                            new[] {_storeItems[item.Key]}, null,
                            string.Format("Error, can't find item with id {0}, need make fetch",
                                item.Key)), _currentItem.ClientRequestObject);
                    return;
                }
            }

            // Reached only when every id matched, so later calls can be answered from the cache.
            _itemsReceived = true;

            var tempResult = new UIAPResponse(StoreRequestStatus.Success, StoreRequestType.GetItems, _storeItems.Values.ToArray());
            InvokeCallback(tempResult, _currentItem.ClientRequestObject);
        }

        private void BuyItemByIdInner()
        {
            if (_enableLog)
                Debug.Log(" >>> BuyItemByIdInner");

            if (_storeController == null)
            {
                InvokeCallback(new UIAPResponse(StoreRequestStatus.Error, StoreRequestType.BuyItem, new[] {_storeItems[_currentItem.ItemIds[0]]}, null, "Not available"), _currentItem.ClientRequestObject);
                return;
            }

            // The id is checked against the local catalogue, not the store. On a hit the purchase
            // starts, and this request stays current until ProcessPurchase or OnPurchaseFailed.
            if (_storeItems.ContainsKey(_currentItem.ItemIds[0]))
            {
                _storeController.InitiatePurchase(_storeController.products.WithID(_currentItem.ItemIds[0]));
            }
            else
            {
                InvokeCallback(
                    new UIAPResponse(StoreRequestStatus.Error, StoreRequestType.BuyItem,
                        null, null, "Product not found"), _currentItem.ClientRequestObject);
            }
        }

        private void RestorePurchasedItemsInner()
        {
            if (_enableLog)
                Debug.Log(" >>> RestorePurchasedItemsInner");

            // Uses the Apple extension's restore, and its bool result becomes a Success or an
            // Error response. Restored transactions arrive through ProcessPurchase, which only
            // logs them because the current request is not a BuyItem.
            _storeExtensions.GetExtension<IAppleExtensions>().RestoreTransactions(restoreResult =>
                InvokeCallback(restoreResult
                    ? new UIAPResponse(StoreRequestStatus.Success, StoreRequestType.RestoreItems, null, null)
                    : new UIAPResponse(StoreRequestStatus.Error, StoreRequestType.RestoreItems, null, null, "Restore Failed"),
                    _currentItem.ClientRequestObject));
        }

        #endregion

        #region Queue Processing

        /// <summary>
        /// Every request enters here and tries to start at once; if another request is running, it
        /// simply waits in the list.
        /// </summary>
        private void AddQueueItem(StoreRequestQueueItem storeRequestQueueItem)
        {
            if (_enableLog)
                Debug.LogFormat(" >>> AddQueueItem {0}", storeRequestQueueItem.RequestType);

            if (_storeRequestsQueue == null)
            {
                _storeRequestsQueue = new List<StoreRequestQueueItem>();
            }

            _storeRequestsQueue.Add(storeRequestQueueItem);

            ProcessRequestsQueue();
        }

        private void ProcessRequestsQueue()
        {
            if (_enableLog)
                Debug.LogFormat(" >>> ProcessRequestsQueue, _isbusy = {0}", _isbusy);

            // Calls made while a request is running return here, which keeps a single store
            // operation in flight.
            if (_isbusy)
            {
                return;
            }

            _isbusy = true;

            if (_storeRequestsQueue.Count > 0)
            {
                if (_enableLog)
                    Debug.LogFormat(" >>>>>>>>>+++++++++++++++++{0}++++++++++++++++>>>>>>>>> ",
                        _storeRequestsQueue[0].RequestType);

                // The item is removed before dispatch, so a callback that fires synchronously and
                // restarts the queue does not pick it up again.
                _currentItem = _storeRequestsQueue[0];
                _storeRequestsQueue.RemoveAt(0);

                switch (_currentItem.RequestType)
                {
                    case StoreRequestType.Init:
                        InitPurchaseManagerInner();
                        break;
                    case StoreRequestType.GetItem:
                        GetItemByIdInner();
                        break;
                    case StoreRequestType.GetItems:
                        GetAllItemsInner();
                        break;
                    case StoreRequestType.RestoreItems:
                        RestorePurchasedItemsInner();
                        break;
                    case StoreRequestType.BuyItem:
                        BuyItemByIdInner();
                        break;
                    // An unrecognised type is dropped and the queue moves on, since nothing would
                    // ever complete it.
                    default:
                        Debug.LogErrorFormat("Unknown request type {0}, skip it", _currentItem.RequestType);
                        _isbusy = false;
                        ProcessRequestsQueue();
                        break;
                }
            }
            else
            {
                _isbusy = false;
            }
        }

        /// <summary>
        /// Finishes an Init request. The callback runs while _isbusy is still true, so any requests
        /// it adds only join the queue; the ProcessRequestsQueue call at the end then starts them.
        /// </summary>
        private void InvokeCallback(bool result)
        {
            if (_enableLog)
                Debug.LogFormat(" >>> Invoke INIT callback, result = {0}", result);

            if (_currentItem.InitCallback != null)
            {
                _currentItem.InitCallback.Invoke(result);
            }

            _currentItem = null;
            _isbusy = false;

            if (_enableLog)
                Debug.LogFormat(" >>>>>>>>>--------------------------------------------->>>>>>>>> ");

            ProcessRequestsQueue();
        }

        /// <summary>
        /// The same completion step for every other request type: the response goes to the current
        /// request's callback together with the caller's object.
        /// </summary>
        private void InvokeCallback(IStoreResponse response, object clientRequestObject)
        {
            if (_enableLog)
                Debug.LogFormat(" >>> Invoke callback, result = {0} - {1}", response.GetRequestType(), response.GetStatus());

            if (_currentItem.RequestCallback != null)
            {
                _currentItem.RequestCallback.Invoke(response, clientRequestObject);
            }

            _currentItem = null;
            _isbusy = false;

            if (_enableLog)
                Debug.LogFormat(" >>>>>>>>>--------------------------------------------->>>>>>>>> ");

            ProcessRequestsQueue();
        }


        #endregion
    }

    #region Helper Classes

    /// <summary>
    /// One pending store request: the operation, its ids and where to report the result. Only Init
    /// requests use InitCallback; every other type uses RequestCallback.
    /// </summary>
    internal class StoreRequestQueueItem
    {
        public Action<bool> InitCallback;
        public Action<IStoreResponse, object> RequestCallback;
        public StoreRequestType RequestType;
        public object ClientRequestObject;

        public string[] ItemIds;
    }

    #endregion
}
